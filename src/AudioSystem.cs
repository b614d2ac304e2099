/*
 * Turns gameplay events into sound effects. The constructor subscribes to gem-swap, match and
 * single-gem-break events through EventController, and onDestroy unsubscribes them all.
 */
using UnityEngine;

public class AudioSystem : Listener, GemSwappedEventListener, MatchEventListener, SingleGemBreakEventListener
{
    /// <summary>
    /// Time.time of the last gem-smash sound; it starts at -1 so the first break always plays.
    /// </summary>
    private float lastTimeGemSmashPlayed = -1;

    public AudioSystem()
    {
        EventController.register<GemSwappedEvent>(this);
        EventController.register<MatchEvent>(this);
        EventController.register<SingleGemBreakEvent>(this);
    }

    public void onDestroy()
    {
        EventController.unregisterAll(this);
    }

    #region SingleGemBreakEventListener impl

    public void onSingleGemBreak(SingleGemBreakEvent e)
    {
        // Time.time stays fixed within one frame, so many gems breaking in the same frame produce
        // a single smash sound. Special gems and the owl gem never play it here.
        if (!GemTypeExtensions.isSpecialGem(e.type) && e.type != GemType.eOWL_GEM && lastTimeGemSmashPlayed != Time.time)
        {
            lastTimeGemSmashPlayed = Time.time;
            AudioManager.PlaySfx(AudioClips.GemSmashed);
        }
    }

    #endregion

    public void onGemSwapped(GemSwappedEvent e)
    {
        AudioManager.PlaySfx(AudioClips.Swap, Vector3.zero);
    }

    public void onMatch(MatchEvent e)
    {
        switch(e.match.m_Type)
        {
            // default shares the Match3 branch, so any match type without its own case plays the
            // Match3 sound.
            case OLDMatchType.Match3:
            default:
                AudioManager.PlaySfx(AudioClips.Match3);
                break;
            case OLDMatchType.Match4:
                AudioManager.PlaySfx(AudioClips.Match4);
                break;
            case OLDMatchType.Match5:
                AudioManager.PlaySfx(AudioClips.Match5);
                break;
            case OLDMatchType.MatchL:
                AudioManager.PlaySfx(AudioClips.MatchL);
                break;
            case OLDMatchType.MatchT:
                AudioManager.PlaySfx(AudioClips.MatchT);
                break;
            case OLDMatchType.MatchX:
                AudioManager.PlaySfx(AudioClips.MatchX);
                break;
            case OLDMatchType.MatchKeyAndLock:
                AudioManager.PlaySfx(AudioClips.MatchKeyAndLock);
                break;
        }
    }
} // EOC

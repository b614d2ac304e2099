/*
 * Counts gems broken by cascades after the player's own swap and, as the count passes successive
 * thresholds from the front-end properties, shows a tiered text sprite, plays a tiered sound and
 * spawns a fanfare effect. Match and single-break handlers add to the count and push a deadline
 * forward. check runs from those handlers and every frame. Once the deadline passes it resets and
 * raises CascadeEndedEvent; otherwise it raises CascadeStartedEvent and requests a higher tier.
 * Update shows the latest requested tier after a one-second cooldown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICascadeText : MonoBehaviour, Listener, GemSwappedEventListener, MatchEventListener, PowerFinishedEventListener, SingleGemBreakEventListener
{

    public Sprite[] texts;
    public GameObject renderedSprite;


    /// <summary>
    /// Gems counted since the last reset; a match that contains the swapped gem is not added.
    /// </summary>
    int numGems = 0;

    /// <summary>
    /// Index of the highest threshold reached so far, used to index texts; -1 means none.
    /// </summary>
    int lastCascadeDoneIndex = -1;
    float coolDownTime = 1;

    FrontEndProperties frontEndProperties;

    bool textIsRequested = false;
    /// <summary>
    /// check resets the cascade once Time.time passes this; each match or single break moves it
    /// forward.
    /// </summary>
    float nextTimeout;

    /// <summary>
    /// Target cell of the latest swap; cleared by the first match that contains it, so only that
    /// match is skipped.
    /// </summary>
    BoardPosition lastSwappedGem;

    private bool cascadeIsRunning;

    void Start()
    {
        EventController.register<GemSwappedEvent>(this);
        EventController.register<PowerFinishedEvent>(this);
        EventController.register<MatchEvent>(this);
        EventController.register<SingleGemBreakEvent>(this);
    }

    void OnDestroy()
    {
        EventController.unregisterAll(this);
    }

    void Update()
    {
        check();
        if (!textIsRequested) return;

        // The cooldown runs only while a request is pending. Tiers requested meanwhile just raise
        // lastCascadeDoneIndex, so only the highest one is shown.
        coolDownTime -= Time.deltaTime;
        if (coolDownTime <= 0)
        {
            coolDownTime = 1;
            textIsRequested = false;
            animatedSprite(texts[lastCascadeDoneIndex]);
            // Indices 0 and 1 both play Cascade1, and every index from 8 up plays Cascade8.
            if (lastCascadeDoneIndex == 0)
                AudioManager.PlaySfx(AudioClips.Cascade1);
            else if (lastCascadeDoneIndex == 1)
                AudioManager.PlaySfx(AudioClips.Cascade1);
            else if (lastCascadeDoneIndex == 2)
                AudioManager.PlaySfx(AudioClips.Cascade2);
            else if (lastCascadeDoneIndex == 3)
                AudioManager.PlaySfx(AudioClips.Cascade3);
            else if (lastCascadeDoneIndex == 4)
                AudioManager.PlaySfx(AudioClips.Cascade4);
            else if (lastCascadeDoneIndex == 5)
                AudioManager.PlaySfx(AudioClips.Cascade5);
            else if (lastCascadeDoneIndex == 6)
                AudioManager.PlaySfx(AudioClips.Cascade6);
            else if (lastCascadeDoneIndex == 7)
                AudioManager.PlaySfx(AudioClips.Cascade7);
            else if (lastCascadeDoneIndex >= 8)
                AudioManager.PlaySfx(AudioClips.Cascade8);
            GameObject cascadeFanfare = Instantiate(frontEndProperties.cascadeGrammophoneEffectPrefab);
            // The named scene object's Animator flag isCascade is set here and cleared in
            // stopFanfare.
            cascadeFanfare.transform.parent = GameObject.Find("polySurface519").transform;
            GameObject.Find("polySurface519").GetComponent<Animator>().SetBool("isCascade", true);

            StartCoroutine(stopFanfare(cascadeFanfare));
        }
    }

    IEnumerator stopFanfare(GameObject go)
    {
        yield return new WaitForSeconds(.25f);
        // After a quarter second, looping stops on the effect and its White Lines child, and the
        // effect is destroyed after a 10-second tween used only as a timer.
        go.GetComponent<ParticleSystem>().loop = false;
        go.gameObject.FindChildByName("White Lines").GetComponent<ParticleSystem>().loop = false;
        GameObject.Find("polySurface519").GetComponent<Animator>().SetBool("isCascade", false);
        LeanTween.value(go, 0, 1, 10).setOnComplete(() => { go.Destroy(); });
        yield return null;
    }

    public void onGemSwapped(GemSwappedEvent e)
    {
        lastSwappedGem = new BoardPosition(e.targetRow, e.targetColumn);
    }

    public void onPowerFinished(PowerFinishedEvent e)
    {
    }

    void reset()
    {
        numGems = 0;
        lastCascadeDoneIndex = -1;
        textIsRequested = false;
        coolDownTime = 1;
        cascadeIsRunning = false;
        EventController.submitEvent(new CascadeEndedEvent());
    }

    public void onMatch(MatchEvent e)
    {

        bool containsLastSwapped = false;
        if (lastSwappedGem != null)
        {
            for (int i = 0; i < e.affectedGems.Count; i++)
            {
                Gem g = e.affectedGems[i];
                if (g.row == lastSwappedGem.row && g.column == lastSwappedGem.column)
                {
                    containsLastSwapped = true;
                }
            }
        }

        // The deadline is extended even for the player's own match, though that match adds no
        // gems.
        nextTimeout = Time.time + 1.5f;
        if (containsLastSwapped)
        {
            lastSwappedGem = null;
            return;
        }

        numGems += e.affectedGems.Count;
        check();
    }

    public void onSingleGemBreak(SingleGemBreakEvent e)
    {
        // A single break counts one gem and gives a longer 2-second window.
        nextTimeout = Time.time + 2f;
        numGems++;
        check();
    }

    void check()
    {
        if (Time.time > nextTimeout)
        {
            reset();
            return;
        }

        if (frontEndProperties == null)
            frontEndProperties = MainGameScreen.Instance.frontendProperties;

        for (int i = 0; i < frontEndProperties.cascadeGemsNeeded.Length; i++)
        {
            int n = frontEndProperties.cascadeGemsNeeded[i];
            // cascadeIsRunning ensures one CascadeStartedEvent per cascade. Example: with
            // thresholds {6, 10, 15} and numGems 11, the event fires once and lastCascadeDoneIndex
            // rises to 1.
            if (numGems >= n && !cascadeIsRunning)
            {
                EventController.submitEvent(new CascadeStartedEvent());
                cascadeIsRunning = true;
            }
            if (numGems >= n && lastCascadeDoneIndex < i)
            {
                lastCascadeDoneIndex = i;
                textIsRequested = true;
            }
        }
    }

    private void animatedSprite(Sprite sprite)
    {
        // Each display restarts from invisible, zero scale and origin; cancelling earlier tweens
        // keeps them from fighting the new ones.
        renderedSprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        renderedSprite.transform.localScale = new Vector3(0, 0, 0);
        renderedSprite.transform.localPosition = new Vector3(0, 0, 0);
        renderedSprite.GetComponent<SpriteRenderer>().sprite = sprite;

        LeanTween.cancel(renderedSprite);

        LeanTween.scale(renderedSprite, new Vector3(2, 2, 2), .75f)
                 .setEase(LeanTweenType.easeOutExpo);

        LeanTween.moveLocal(renderedSprite, new Vector3(0, 8f, 0), 1.5f)
                 .setEase(LeanTweenType.easeOutCubic);

        // Alpha rises to 0.75 over 0.5s and then falls to 0 over 1.5s. Meanwhile the sprite scales
        // to 2 within 0.75s and rises 8 units over 1.5s.
        LeanTween.value(renderedSprite, 0, .75f, .5f)
                 .setOnUpdate((float f) =>
                 {
                     Color c = renderedSprite.GetComponent<SpriteRenderer>().color; ;
                     c.a = f;
                     renderedSprite.GetComponent<SpriteRenderer>().color = c;
                 })
                 .setOnComplete(() =>
                 {
                     LeanTween.value(renderedSprite, .75f, 0, 1.5f)
                              .setOnUpdate((float f) =>
                              {
                                  Color c = renderedSprite.GetComponent<SpriteRenderer>().color; ;
                                  c.a = f;
                                  renderedSprite.GetComponent<SpriteRenderer>().color = c;
                              });

                 });
    }
}

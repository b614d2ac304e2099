/*
 * Defines the game's catalogue of sound effects as static AudioClips instances, each pairing a
 * Resources path with a soundId, plus a MusicClip catalogue of music paths. Each AudioClips
 * constructor tries to register the new instance with AudioMixer.instance, and that registration
 * is how the mixer learns per-sound volumes. Static fields are built in textual order when the
 * type is initialized, so a clip is only registered if the mixer asset is already enabled at that
 * moment. AudioManager later plays a clip by its path (ToString) and looks up its volume in the
 * mixer by soundId.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class AudioClips {

    /// <summary>
    /// Resources path handed to Resources.Load by AudioManager.Play. It also names the spawned
    /// GameObject ("PlaySfx: " + path), which AudioManager.stop, PauseSfx and ContinueSfx search
    /// for, and it keys the per-path concurrency limit.
    /// </summary>
    public string path;
    /// <summary>
    /// Key that AudioMixer.add uses to skip duplicates and that AudioMixer.getById uses to find
    /// this sound's volume; when no niceName is given it falls back to the path.
    /// </summary>
    public string soundId;
    /// <summary>
    /// AudioManager.PlaySfx reads this multiplier from the mixer's entry for this soundId, not from
    /// the static field directly. The two are the same object only when the constructor's add call
    /// actually stored this instance.
    /// </summary>
    public float volume = 1f;

    /// <summary>
    /// Set once in the constructor and copied onto AudioSource.loop on each play. A looping source
    /// keeps playing, so AudioManager's Update does not reclaim it until something stops it.
    /// </summary>
    public bool looping {
        get;
        private set;
    }

    /// <summary>
    /// niceName is optional; null makes the path double as the soundId, so new
    /// AudioClips("Sounds/x") gets soundId "Sounds/x".
    /// </summary>
    public AudioClips(string path, string niceName = null, bool looping = false) {
        this.path = path;
        this.looping = looping;
        if(niceName == null)
            this.soundId = path;
        else
            this.soundId = niceName;

        // Registration is silently skipped when no mixer is enabled yet, and AudioMixer.add
        // ignores a soundId that is already in its list.
        if(AudioMixer.instance != null)
            AudioMixer.instance.add(this);
    }

    public static readonly AudioClips MapNodeDropdown = new AudioClips("Sounds/sfx_hub_node_drop", "Map Node Dropdown");
    public static readonly AudioClips MapRoadIsBeingDrawn = new AudioClips("Sounds/sfx_hub_line_pathing", "Noise while red pathing line being drawn on map", true);

    public static readonly AudioClips GearsAmbient = new AudioClips("Sounds/ambient_game_gears", "rotate gears ambient sound", true);
    public static readonly AudioClips RotateReadyToUse = new AudioClips("Sounds/ambient_game_rotate_ready", "ambient rotate is ready to use", true);
    public static readonly AudioClips HammerReadyToUse = new AudioClips("Sounds/ambient_game_hammer_ready", "ambient hammer is ready to use", true);
    public static readonly AudioClips SwitchReadyToUse = new AudioClips("Sounds/ambient_game_switch_ready", "ambient switch is ready to use", true);
    public static readonly AudioClips SlideReadyToUse = new AudioClips("Sounds/ambient_game_slide_ready", "ambient slide is ready to use", true);
    public static readonly AudioClips FrenzyReadyToUse = new AudioClips("Sounds/ambient_game_frenzy_ready", "ambient frenzy is ready to use", true);

    public static readonly AudioClips HammerGlassBreak   = new AudioClips("Sounds/sfx_game_hammerglassbreak", "Break hammer glass");
    public static readonly AudioClips SwitchOn    = new AudioClips("Sounds/sfx_game_switchhandle", "switch on/off click");
    public static readonly AudioClips RotateBeingUsed = new AudioClips("Sounds/ambient_game_rotate_use", "rotate is being used", true);
    public static readonly AudioClips HammerBeingUsed = new AudioClips("Sounds/ambient_game_hammer_use", "hammer is being used", true);
    public static readonly AudioClips SwitchBeingUsed = new AudioClips("Sounds/ambient_game_switch_use", "switch is being used", true);
    public static readonly AudioClips SlideRowBeingUsed = new AudioClips("Sounds/ambient_game_slide_row_use", "slide row is being used", true);
    public static readonly AudioClips SlideColBeingUsed = new AudioClips("Sounds/ambient_game_slide_col_use", "slide col is being used", true);
    public static readonly AudioClips FrenzyBeingUsed = new AudioClips("Sounds/ambient_game_frenzy_use", "frenzy col is being used", true);

    public static readonly AudioClips HammerSmashed = new AudioClips("Sounds/ambient_game_hammer_used","Hammer crush");
    public static readonly AudioClips TileLift   = new AudioClips("Sounds/sfx_game_rotate_lift", "tiles lift");
    public static readonly AudioClips TileDrop   = new AudioClips("Sounds/sfx_game_rotate_drop", "tiles drop");
    public static readonly AudioClips SlideTileDrag = new AudioClips("Sounds/sfx_game_slide_drag", "slide tiles dragging");

    /// <summary>
    /// Cascade1 and Cascade2 share one asset path but have different soundIds. They therefore get
    /// separate mixer volumes, yet count against the same per-path limit in AudioManager (three at
    /// once); Cascade3 to Cascade6 pair up the same way.
    /// </summary>
    public static readonly AudioClips Cascade1   = new AudioClips("Sounds/sfx_game_cascade_1", "cascade1");
    public static readonly AudioClips Cascade2   = new AudioClips("Sounds/sfx_game_cascade_1", "cascade2");
    public static readonly AudioClips Cascade3   = new AudioClips("Sounds/sfx_game_cascade_2", "cascade3");
    public static readonly AudioClips Cascade4   = new AudioClips("Sounds/sfx_game_cascade_2", "cascade4");
    public static readonly AudioClips Cascade5   = new AudioClips("Sounds/sfx_game_cascade_3", "cascade5");
    public static readonly AudioClips Cascade6   = new AudioClips("Sounds/sfx_game_cascade_3", "cascade6");
    public static readonly AudioClips Cascade7   = new AudioClips("Sounds/sfx_game_cascade_4", "cascade7");
    public static readonly AudioClips Cascade8   = new AudioClips("Sounds/sfx_game_cascade_5", "cascade8");
    public static readonly AudioClips StarLost   = new AudioClips("Sounds/sfx_game_star_lost", "star lost/breaks");
    public static readonly AudioClips StarGained = new AudioClips("Sounds/sfx_game_star_gained", "star gained/earned");

    public static readonly AudioClips TimeWarningCountdown = new AudioClips("Sounds/ambient_game_countdown","time warning countdown");

    public static readonly AudioClips CardSwoopIn  = new AudioClips("Sounds/sfx_postgame_cardswoop", "card swoop in");
    public static readonly AudioClips ArtifactComplete = new AudioClips("Sounds/sfx_postgame_artifact_complete", "all artifact pieces collected");
    public static readonly AudioClips AchievementUnlocked = new AudioClips("Sounds/sfx_postgame_achievement", "achievement awarded");
    public static readonly AudioClips LevelComplete   = new AudioClips("Sounds/sfx_postgame_victory", "level completed");
    public static readonly AudioClips LevelLost       = new AudioClips("Sounds/sfx_postgame_defeat", "level lost");

    public static readonly AudioClips Swap        = new AudioClips("Sounds/sfx_game_gemswipe", "gem swap");
    public static readonly AudioClips BlockerSwapped        = new AudioClips("Sounds/sfx_game_blockerswipe", "blocker swap");
    public static readonly AudioClips Match3   = new AudioClips("Sounds/sfx_game_match3", "Match 3");
    public static readonly AudioClips Match4   = new AudioClips("Sounds/sfx_game_match4", "Match 4");
    public static readonly AudioClips Match5   = new AudioClips("Sounds/sfx_game_match5", "Match 5");
    public static readonly AudioClips MatchL   = new AudioClips("Sounds/sfx_game_matchL", "Match L");
    public static readonly AudioClips MatchT   = new AudioClips("Sounds/sfx_game_matchT", "Match T");
    public static readonly AudioClips MatchX   = new AudioClips("Sounds/sfx_game_matchX", "Match X");
    public static readonly AudioClips MatchKeyAndLock   = new AudioClips("Sounds/sfx_game_key2chest", "Match key into lock");
    public static readonly AudioClips LockFullyOpened = new AudioClips("Sounds/sfx_game_chest_opening", "Lock was unlocked completely");

    public static readonly AudioClips GemSmashed = new AudioClips("Sounds/sfx_game_gemsmash", "gem smashed (single break)");
    public static readonly AudioClips BlockerSmashed = new AudioClips("Sounds/sfx_game_blockersmashed", "blocker smashed");
    public static readonly AudioClips HammerBreaksLock = new AudioClips("Sounds/sfx_game_hammer_lock", "hammer breaks lock");
    public static readonly AudioClips LockBreak = new AudioClips("Sounds/sfx_game_nohammer_lock", "lock breaks due to match");

    public static readonly AudioClips SpecialGemMatch4Used   = new AudioClips("Sounds/sfx_game_match4_used", "match 4 special gem was used");
    public static readonly AudioClips SpecialGemMatch5Used   = new AudioClips("Sounds/sfx_game_match5_used", "match 5 special gem was used");
    public static readonly AudioClips SpecialGemMatchLUsed   = new AudioClips("Sounds/sfx_game_matchL_used", "match L special gem was used");
    public static readonly AudioClips SpecialGemMatchTUsed   = new AudioClips("Sounds/sfx_game_matchT_used", "match T special gem was used");
    public static readonly AudioClips SpecialGemMatchXUsed   = new AudioClips("Sounds/sfx_game_matchX_used", "match X special gem was used");
    /// <summary>
    /// Both pearl entries use the soundId "special gem pearl used", so AudioMixer.add stores only
    /// whichever one registers first and both look up that one mixer entry.
    /// </summary>
    public static readonly AudioClips SpecialGemPearlTriggered   = new AudioClips("Sounds/sfx_game_pearltriggered", "special gem pearl used");
    public static readonly AudioClips SpecialGemPearlTriggered2   = new AudioClips("Sounds/sfx_game_pearltriggered2", "special gem pearl used");

    public static readonly AudioClips BoardIntro = new AudioClips("Sounds/sfx_game_boardcomesin", "board intro swoosh");

    //Hub Related:
    public static readonly AudioClips CarouselSwipe = new AudioClips("Sounds/sfx_hub_carousel_swipe", "swipe in card carousel");
    public static readonly AudioClips Buy = new AudioClips("Sounds/sfx_hub_workshop_upgrade", "store-buy sound");
    public static readonly AudioClips Sell = new AudioClips("Sounds/sfx_hub_workshop_downgrade", "store-sell sound");
    public static readonly AudioClips StoreMoveItem = new AudioClips("Sounds/sfx_hub_workshop_swipe", "store-next item swoosh");
    public static readonly AudioClips ChangeMapLocation = new AudioClips("Sounds/sfx_hub_map_swap", "change map location");
    public static readonly AudioClips Click = new AudioClips("Sounds/sfx_hub_general_click", "Mouse click");

    /// <summary>
    /// Returns the resource path, which is what AudioManager.PlaySfx passes on and what the stop
    /// and pause helpers rebuild GameObject names from.
    /// </summary>
    public override string ToString() { return this.path; }
}


/// <summary>
/// Music: NOT PROVIDING SIDE EFFECTS - This makes clients life a lot easier!! :-)
/// </summary>
public sealed class MusicClip {

    private string path;

    /// <summary>
    /// The constructor is private, so the static fields below are the only MusicClip instances;
    /// unlike AudioClips, there is no soundId, volume or mixer registration.
    /// </summary>
    private MusicClip(string path) {
        this.path = path;
    }

    public static readonly MusicClip CairoBackgroundMusic = new MusicClip("Sounds/music/cairo");

    /// <summary>
    /// Returns the music resource path, which is the form AudioManager.PlayMusic and CrossFadeMusic
    /// accept.
    /// </summary>
    public override string ToString() { return this.path; }

}

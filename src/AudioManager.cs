/*
 * Plays sound effects and background music through a single AudioManager component, whose Start
 * publishes it as Instance. Each effect gets its own GameObject with an AudioSource, named
 * "PlaySfx: " + path and tracked in m_AudioObjects. m_AudioLimiter counts live plays per path, and
 * Update destroys finished, unpaused objects and releases their counts. Music uses one reusable
 * music object, and CrossFadeMusic swaps in a new one and tweens the volumes. Static enable flags
 * and volumes are saved to and loaded from row 0 of a per-profile "audioSettings" table.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{

	private static AudioManager s_Instance;

    public AudioMixer audioMixer; 
    public static bool musicEnabled = true;
    public static float musicVolume = 1f;

    private static bool _soundsEnabled = true;
    public static bool soundsEnabled
    {
        get { return _soundsEnabled; }
        set
        {
            _soundsEnabled = value;
            // Example: soundVolume 0.8 with sounds enabled gives the map screen source 0.2;
            // disabling sounds drops it to 0 without changing soundVolume.
            MapScreen.Instance.audioSource.volume = _soundsEnabled ? 0.25f * soundVolume : 0f;
        }
    }

    static private float _soundVolume = 1f;
    static public float soundVolume
    {
        get { return _soundVolume; }
        set {
            _soundVolume = value;
            if (MapScreen.Instance.audioSource != null)
            {
                // The map audio level stays silent while sounds are disabled.
                MapScreen.Instance.audioSource.volume = _soundsEnabled ? 0.25f * _soundVolume : 0f;
            }
        }
    }

    /// <summary>
    /// The four columns are musicEnabled, soundsEnabled, musicVolume and soundVolume, stored as
    /// strings such as "True" or "0.5"; loadSettings parses them back in the same order.
    /// </summary>
    public static void saveSettings() {
        SimpleDB simpleDB = new PlayerPrefsSimpleDBImpl();
        simpleDB.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        DBTable table = simpleDB.getTable("audioSettings");
        // An empty table gets a row first, so getRow(0) below always has a row to overwrite.
        if (table.getRows().Length == 0) {
            table.addRow(new string[] { AudioManager.musicEnabled + "", AudioManager.soundsEnabled + "", AudioManager.musicVolume + "", AudioManager.soundVolume + "" });
        }
        DBRow row = table.getRow(0);
        row[0] = AudioManager.musicEnabled + "";
        row[1] = AudioManager.soundsEnabled + "";
        row[2] = AudioManager.musicVolume + "";
        row[3] = AudioManager.soundVolume + "";

  
        // Applies the saved music volume to the live music source at once; sound effects only pick
        // up soundVolume on their next Play.
        if(AudioManager.Instance != null && AudioManager.Instance.m_MusicObject != null && AudioManager.Instance.m_MusicObject.m_Source != null)
        { 
            AudioManager.Instance.m_MusicObject.m_Source.volume = AudioManager.musicVolume;
        }

        simpleDB.updateTable(table);
        // PlayerPrefs.Save flushes pending PlayerPrefs changes to disk.
        PlayerPrefs.Save();
    }

    public static void loadSettings() {
        SimpleDB simpleDB = new PlayerPrefsSimpleDBImpl();
        simpleDB.setDatabase("_profile" + Profiles.currentActiveProfileIndex);

        DBTable table = simpleDB.getTable("audioSettings");
        // With no stored row, the current static values are saved as defaults and then read back.
        // The second call finds the row that saveSettings added, so this recursion runs only once.
        if (table.getRows().Length == 0) {
            saveSettings();
            loadSettings();
            return;
        }

        DBRow row = table.getRow(0);
        // bool.Parse and float.Parse throw FormatException on a malformed stored value. Assigning
        // soundsEnabled and soundVolume runs their setters, which also update the map screen's
        // audio source.
        AudioManager.musicEnabled = bool.Parse(row[0]);
        AudioManager.soundsEnabled = bool.Parse(row[1]);
        AudioManager.musicVolume = float.Parse(row[2]);
        AudioManager.soundVolume = float.Parse(row[3]);
    }

    private AudioObject m_MusicObject;
    
    /// <summary>
    /// Maximum number of simultaneous plays per resource path; HasNotReachedAudioClipLimit refuses
    /// a fourth.
    /// </summary>
    int AudioClipLimit = 3;
    // PERFORMANCE: Cheap hack to limit the number of same audio playing at the same time to help with the update issue.
    private Dictionary<string, int> m_AudioLimiter = new Dictionary<string, int>();
    private List<AudioObject> m_AudioObjects = new List<AudioObject>();

    public static AudioManager Instance { get { return s_Instance; } }

    /// <summary>
    /// The music object most recently handed to PlayMusic; CrossFadeMusic uses it to decide whether
    /// there is a track to fade out.
    /// </summary>
    private static AudioManager.AudioObject oldAudioObject = null;

    /// <summary>
    /// Sources paused by PauseSfx. Update skips them because a paused source reports isPlaying
    /// false and would otherwise be destroyed.
    /// </summary>
    private static List<AudioSource> pausedAudios = new List<AudioSource>();

    /// <summary>
    /// Wraps the GameObject and AudioSource built for one play; Update releases m_Path in
    /// m_AudioLimiter when it reclaims the object.
    /// </summary>
    private class AudioObject
    {
        public GameObject m_Object;
        public AudioSource m_Source;
        public string m_Path;

        public AudioObject(string objectDesc, Vector3 position, string audioResourcePath)
        {
            m_Object = new GameObject(objectDesc);
            m_Object.transform.position = position;
            m_Source = m_Object.AddComponent<AudioSource>();
            m_Path = audioResourcePath;
        }

        public void Destroy()
        {
            if (m_Source != null)
                UnityEngine.Object.Destroy(m_Source);

            if (m_Object != null)
                UnityEngine.Object.Destroy(m_Object);
        }
    }

    public void PlaySfx(string path, Vector3 position, bool isLooping, string soundId) {
        // The limit check also reserves a slot by incrementing the path's count, so each true
        // result is later matched by a DecreaseLimit in Update.
        if(this.HasNotReachedAudioClipLimit(path)) {
            AudioObject singleObject = new AudioObject("PlaySfx: " + path, position, path);
            float volume = 1f;
            // Volume defaults to 1 when no mixer entry exists for soundId. Priority 128 ranks
            // effects below music, which Play receives with 0, Unity's highest priority.
            if(this.audioMixer != null && this.audioMixer.getById(soundId) != null)
                volume = AudioMixer.instance.getById( soundId ).volume;
            // If sounds are disabled, Play returns without playing but the object is still
            // tracked. The next Update then finds it idle, destroys it and returns the slot.
            Play(singleObject.m_Source, path, isLooping, 128, volume);
            m_AudioObjects.Add(singleObject);
        }
    }

    public static void PlaySfx(AudioClips clip) {
        PlaySfx(clip, Vector3.zero);
    }

    public static void PlaySfx(AudioClips clip, Vector3 position) {
        AudioManager.Instance.PlaySfx(clip.ToString(), position, clip.looping, clip.soundId);
    }

	/// <summary>
	/// Requires Start to have run, since it reuses m_MusicObject's source. When musicEnabled is
	/// false nothing changes, including oldAudioObject.
	/// </summary>
	public void PlayMusic(string path)
	{
        if (!musicEnabled)
            return;

        m_MusicObject.m_Path = path;
        Play(m_MusicObject.m_Source, path, true, 0, 1f, true);

        oldAudioObject = m_MusicObject;

        // Keeps the music GameObject alive across scene loads so the track continues.
        DontDestroyOnLoad( m_MusicObject.m_Source.gameObject );
    }

    public void CrossFadeMusic(string path) {
        if(oldAudioObject == null) {
            this.PlayMusic(path);
            return;
        }

        // Captured before PlayMusic runs, because PlayMusic repoints oldAudioObject at the new
        // music object.
        AudioSource oldMusic = oldAudioObject.m_Source;
        m_MusicObject = new AudioObject("Music Object", Vector3.zero, null);
        this.PlayMusic(path);

        // oldAudioObject now names the incoming object, so this mutes the new track and lets the
        // tween raise it from zero. If music is disabled, PlayMusic returned early and this mutes
        // the previous track instead.
        if(oldAudioObject.m_Source != null)
            oldAudioObject.m_Source.volume = 0f;

        // Over 2 seconds, f runs from musicVolume down to 0; the old track gets f and the new one
        // gets musicVolume minus f. With musicVolume 1, both play at 0.5 at the midpoint, and at
        // the end the new track is at full volume.
        LeanTween.value(oldAudioObject.m_Source.gameObject, musicVolume, 0f, 2f).setOnUpdate(delegate (float f) {
            if(oldMusic != null)
                oldMusic.volume = f;
            if(m_MusicObject != null && m_MusicObject.m_Source != null)
                m_MusicObject.m_Source.volume = musicVolume - f;
        }).setOnComplete(delegate {
            // Once the outgoing track has faded, Destroy is called on its source's GameObject.
            if(oldMusic != null)
                oldMusic.gameObject.Destroy();
        });
    }

    /// <summary>
    /// Stop only acts on a playing source; clearing m_Path records that no track is loaded.
    /// </summary>
    public void StopMusic()
	{	
        Stop(m_MusicObject.m_Source);
        m_MusicObject.m_Path = null; 
	}

	public void SetMusicVolume(float value)
	{
        SetVolume(m_MusicObject.m_Source, value);
	}

    /// <summary>
    /// Stops the source first, so reusing a source restarts it. A path that Resources.Load cannot
    /// resolve as an AudioClip leaves the source stopped and silent.
    /// </summary>
    private void Play(AudioSource source, string path, bool isLooping, int priority, float volume, bool isMusic=false)
	{
        // Sound effects are blocked when sounds are disabled; music is governed by musicEnabled.
        if (!isMusic && !AudioManager.soundsEnabled)
            return;

        if(source != null)
		{
            Stop(source);

			AudioClip clip = Resources.Load(path) as AudioClip; 
			if( clip != null )
			{ 
                source.priority = priority;
				source.clip = clip;
				source.loop = isLooping;
				// Check if is musics. Allow this one to play when it should. 
				source.volume = volume * (isMusic || path.Contains("sfx_postgame_victory") ? AudioManager.musicVolume : AudioManager.soundVolume * 0.75f);
                source.enabled = true;
                source.playOnAwake = false;
			    source.Play();
			}

		}
	}

	/// <summary>
	/// GameObject.Find returns one active object with that name, so when several copies of the clip
	/// are playing only one is stopped. Update then reclaims it once it is no longer playing.
	/// </summary>
	public static void stop(AudioClips audioClip) {
        GameObject gameObject = GameObject.Find("PlaySfx: " + audioClip.ToString());
        if( gameObject == null )
            return;
		Instance.Stop(gameObject.GetComponent<AudioSource>());
	}
	
	/// <summary>
	/// Matches on the GameObject name built in PlaySfx, and with onlyFirst false every matching
	/// source is paused. Each pause adds the source to pausedAudios so Update keeps its object.
	/// </summary>
	public static void PauseSfx( AudioClips audioClip, bool onlyFirst=false ) {
        AudioSource[] allAudios = GameObject.FindObjectsOfType<AudioSource>();
        foreach( AudioSource audio in allAudios ) {
            if( audio.name == "PlaySfx: " + audioClip.ToString() ) {
                audio.Pause();
                pausedAudios.Add( audio );
                if( onlyFirst ) {
                    return;
                }
            }
        }
	}

    /// <summary>
    /// Restarts each matching source and drops it from pausedAudios. List.Remove removes only one
    /// occurrence, so a source paused twice stays listed once.
    /// </summary>
    public static void ContinueSfx(AudioClips audioClip, bool onlyFirst = false) {
        AudioSource[] allAudios = GameObject.FindObjectsOfType<AudioSource>();
        foreach( AudioSource audio in allAudios ) {
            if( audio.name == "PlaySfx: " + audioClip.ToString() ) {
                audio.Play();
                pausedAudios.Remove( audio );
                if( onlyFirst ) {
                    return;
                }
            }
        }
    }
	
	/// <summary>
	/// Only a playing source is touched. Disabling it leaves isPlaying false, so Update can reclaim
	/// the effect object.
	/// </summary>
	private void Stop(AudioSource source)
	{
        if (source != null && source.isPlaying)
		{
			source.Stop();
            source.enabled = false;
		}
	}

	private void SetVolume(AudioSource source, float value)
	{
		if(source != null)
		{
			source.volume = value;
		}
	}

	/// <summary>
	/// Example with the limit of 3: the first request for a path adds a count of 1, the next two
	/// raise it to 2 and 3, and a fourth returns false without changing the count.
	/// </summary>
	private bool HasNotReachedAudioClipLimit(string path) 
	{
		bool result = false; 
		int currentNumOfSameAudio = -1; 
		if( m_AudioLimiter.ContainsKey(path) )
		{ 
			currentNumOfSameAudio = m_AudioLimiter[path]; 
            if (currentNumOfSameAudio >= AudioClipLimit)
			{
				result = false; 
			}
			else
            {
                // Don't need to recheck
                m_AudioLimiter[path] = (currentNumOfSameAudio + 1);
                result = true;
            }
		} 
		else 
		{
            currentNumOfSameAudio = 1;
            m_AudioLimiter.Add(path, currentNumOfSameAudio);
            result = true;
		}


        return result;
	}

    /// <summary>
    /// Floors at zero and logs a message instead of going negative; an unknown path is ignored.
    /// </summary>
    private void DecreaseLimit(string path)
    {
        if (m_AudioLimiter.ContainsKey(path))
        { 
            int currentNumOfSameAudio = m_AudioLimiter[path];
            if (currentNumOfSameAudio > 0)
            {
                m_AudioLimiter[path] = (currentNumOfSameAudio - 1);
            }
            else
            {
                currentNumOfSameAudio = 0;
                Debug.Log("Decrease Limit: " + path + " should not ever be less than ZERO!");
            }
        }
    }


    /// <summary>
    /// Until Start runs, Instance is null and the music object does not exist, so the static
    /// PlaySfx helpers and the music methods need this component started first.
    /// </summary>
    private void Start()
	{
		s_Instance = this;

        m_MusicObject = new AudioObject("Music Object", Vector3.zero, null);
	}
    /// <summary>
    /// Tears down the music object and every tracked effect object, then clears and drops the
    /// limiter counts.
    /// </summary>
    private void Destroy()
    {
        if(m_MusicObject != null){
            m_MusicObject.Destroy();
            m_MusicObject = null;
        }
        
        if(m_AudioObjects != null){
			for(int i = 0 ; i < m_AudioObjects.Count ; i ++) {
                m_AudioObjects[i].Destroy();
                m_AudioObjects[i] = null;
            }
            m_AudioObjects.Clear();
            m_AudioObjects = null;
        }

        if(m_AudioLimiter != null){
            m_AudioLimiter.Clear();
            m_AudioLimiter = null;
        }
    }

	/// <summary>
	/// Reclaims effect objects that have finished and are not paused, releasing each one's limiter
	/// slot.
	/// </summary>
	private void Update()
	{
		for( int i = 0 ; i < m_AudioObjects.Count ; i ++ )
		{
			if( !m_AudioObjects[i].m_Source.isPlaying && !AudioManager.pausedAudios.Contains( m_AudioObjects[i].m_Source )) {
                DecreaseLimit( m_AudioObjects[i].m_Path );
				m_AudioObjects[i].Destroy();
				m_AudioObjects[i] = null;
				m_AudioObjects.RemoveAt( i );
			}
		}
	}

} // EOC

/*
 * Holds the AudioClips list whose volumes AudioManager applies, keyed by soundId. Enabling the
 * asset makes it AudioMixer.instance, which AudioClips constructors register into, skipping
 * soundIds already listed.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AudioMixer : ScriptableObject {
    public static AudioMixer instance;

    public List<AudioClips> audioClips;

    public AudioClips getById(string soundId) {
        return audioClips.ToArray().first(delegate(AudioClips c) { return c.soundId == soundId; } );
    }

    void OnEnable() {
        AudioMixer.instance = this;
    }

    public void add(AudioClips clip) {
        if(this.audioClips != null && this.audioClips.filter(delegate(AudioClips c) {
            return c.soundId == clip.soundId;
        }).Count == 0) {
            this.audioClips.Add(clip);
        }
    }
}

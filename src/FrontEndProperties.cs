/*
 * A ScriptableObject asset that gathers the game's presentation tuning in one place: gem colours,
 * music and effect volumes, animation curves and speeds, the target frame rate, and prefab
 * references for effects and UI. effectPrefabDictionary exposes the effect prefabs by field name
 * through reflection. colorByGemType maps gem types onto the TypeColours palette.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class FrontEndProperties : ScriptableObject {
    [Serializable]
    public class EffectPrefabs {
        public GameObject TileLockBreak;
        public GameObject TwinkleEffect;
        public GameObject LightningEffect;
        public GameObject Explode3x3;
        public GameObject ElectricArc;
        public GameObject FairyDustToPowerEffect;
        public GameObject GemMatchEffect;
    }

    [Serializable]
    public class Prefabs {
        public GameObject OutlinedText;
    }

    public Color[] TypeColours;

    public float MusicVolume = 1f;
    public float MusicPauseMenuVolumeMultiplier = 0.25f;
    public float SfxVolume = 1f;

    public AnimationCurve bouncingAnimation;
    public AnimationCurve gemFallingAnimation;
    public float TransitionSpeed = 1400f;
    public float GemRejectDist = 1.2f;
    public float GemReject1 = 0.6f;
    public float GemReject2 = 1f;

    public int TargetFramerate = 60;
    public EffectPrefabs effectPrefabs;
    /// <summary>
    /// Builds a new dictionary on every read by reflecting over the public GameObject fields of
    /// EffectPrefabs, keyed by field name such as "GemMatchEffect". A GameObject field added to
    /// EffectPrefabs therefore appears here with no other change.
    /// </summary>
    public Dictionary<string, GameObject> effectPrefabDictionary {
        get {
            Dictionary<string, GameObject> result = new Dictionary<string, GameObject>();
            FieldInfo[] fields = typeof(EffectPrefabs).GetFields();
            foreach(FieldInfo field in fields) {
                if(field.FieldType == typeof(GameObject)) {
                    result.Add(field.Name, (GameObject)field.GetValue(this.effectPrefabs));
                }
            }
            return result;
        }
    }
    public Prefabs prefabs;


    public UIBoardSelector areaEmphasizePrefab;

	/// <summary>
	/// Type1 through Type7 read TypeColours[0] through [6], so the asset needs at least seven
	/// colours or those cases throw. Any other type gets black.
	/// </summary>
	public Color colorByGemType(GemType gemType) {
	    switch(gemType) {
	        case GemType.Type1:
	            return TypeColours[0];
	        case GemType.Type2:
	            return TypeColours[1];
	        case GemType.Type3:
	            return TypeColours[2];
	        case GemType.Type4:
	            return TypeColours[3];
	        case GemType.Type5:
		            return TypeColours[4];
            case GemType.Type6:
	            return TypeColours[5];
            case GemType.Type7:
		            return TypeColours[6];
            default:
	            return Color.black;
	    }
	}

    public int[] cascadeGemsNeeded;
    public GameObject cascadeGrammophoneEffectPrefab;
    public GameObject gemSelectedPrefab;
}

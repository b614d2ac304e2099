/*
 * Fixed set of named effect instances, each holding a key that its prefab property looks up in the
 * effect prefab dictionary of the current screen's frontend properties.
 */
using UnityEngine;

public sealed class VFXEffects {
	string key;
	
	VFXEffects(string key) {
		this.key = key;
	}
	
	public readonly static VFXEffects TileLockBreak = new VFXEffects("TileLockBreak");
	public readonly static VFXEffects TwinkleEffect = new VFXEffects("TwinkleEffect");
	public readonly static VFXEffects LightningEffect = new VFXEffects("LightningEffect");
	public readonly static VFXEffects Explode3x3 = new VFXEffects("Explode3x3");
	public readonly static VFXEffects ElectricArc = new VFXEffects("ElectricArc");
	public readonly static VFXEffects FairyDustToPowerEffect = new VFXEffects("FairyDustToPowerEffect");
	public readonly static VFXEffects GemMatchEffect = new VFXEffects("GemMatchEffect");
	
	private static FrontEndProperties frontendProperties = null;
	
	public GameObject prefab {
		get {
			// The main game screen takes precedence over the map screen; if neither branch assigns
			// properties, the value cached by an earlier call is used.
			if(MainGameScreen.Instance != null) {
				frontendProperties = MainGameScreen.Instance.frontendProperties;
			} else if(MapScreen.Instance.frontendProperties) {
				frontendProperties = MapScreen.Instance.frontendProperties;	
			}
			return frontendProperties.effectPrefabDictionary[this.key];
		}
	}
}

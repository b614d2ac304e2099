using UnityEngine;

public class VFXSystem: MonoBehaviour
{
	private static GameObject uiFXRoot;
	
	
	
	
	// Use this for initialization
	void Start ()
	{
		// Effects requested before this component starts get null back from every createEffect
		// overload.
		uiFXRoot = this.gameObject;
			
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Gives static access to creating effects as children of the object this component starts on.
	/// Each createEffect overload returns null while that root is unset or inactive, and otherwise
	/// instantiates the prefab under it.
	/// </summary>
	public static GameObject createEffect(VFXEffects effect, Vector3 position)
	{
		// Forwards the looked-up prefab to the GameObject overload, so the same root checks apply.
		return createEffect(effect.prefab, position);
	}
	
	public static GameObject createEffect(VFXEffects effect, Vector3 position,Quaternion rot)
	{
		if (uiFXRoot == null || !uiFXRoot.activeInHierarchy) {
			return null;
		}
		return GameObjectExtensions.Instantiate (effect.prefab, position, rot, uiFXRoot.transform);
	}
	
	public static GameObject createEffect(GameObject prefab, Vector3 position)		///optional for external particles 
	{
		if (uiFXRoot == null || !uiFXRoot.activeInHierarchy) {
			return null;
		}
		return GameObjectExtensions.Instantiate (prefab, position, uiFXRoot.transform);
	}
	
	public static GameObject createEffect(GameObject prefab, Vector3 position,Quaternion rot)		///optional for external particles 
	{
		if (uiFXRoot == null || !uiFXRoot.activeInHierarchy) {
			return null;
		}
		return GameObjectExtensions.Instantiate (prefab, position,rot, uiFXRoot.transform);
	}
	
	public static void createEffect1<TEffectType>() where TEffectType : Effect, new()	///optional for internal Plain-Old-C#-Object effects
	{
		// createEffect1 builds a plain Effect object and keeps no reference to it after initialize
		// returns.
		TEffectType effect = new TEffectType ();
		effect.initialize ();
	}
	
	
}

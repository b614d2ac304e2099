using UnityEngine;

/// <summary>
/// The store's items as one asset (Resources/StoreItems). Scenes reference it from the inspector
/// and StartScreen keeps it in a static. The items are shared, so the Store writes the current
/// profile's bought and locked state straight into them.
/// </summary>
public class StoreItemEditor : ScriptableObject {

	/// <summary>
	/// All tiers of all groups; the tiers of a group are listed in the order they are bought.
	/// </summary>
	public StoreItem[] storeItems;
}

using UnityEngine;

/// <summary>
/// One tier of a store group. Items with the same orderInStore form a group, and their order in
/// the StoreItemEditor list is the tier order. isBought and isLocked are the player's state; the
/// Store loads them per profile.
/// </summary>
[System.Serializable]
public class StoreItem {

	/// <summary>
	/// A localisation key such as "@game.store.rotate.name@". It is also the item's id in the
	/// store table, the new-item marks and the store board animations.
	/// </summary>
	public string name;

	/// <summary>
	/// A localisation key for the long description shown under the carousel.
	/// </summary>
	public string textualDescription;

	/// <summary>
	/// Shown on the carousel entry; only the group's first tier is shown there.
	/// </summary>
	public Sprite icon;

	/// <summary>
	/// Cost in tokens (lost gems). Selling refunds the same amount.
	/// </summary>
	public int price;

	/// <summary>
	/// The group key; groups are shown in ascending order.
	/// </summary>
	public int orderInStore;

	public bool isBought;

	public bool isLocked;

	/// <summary>
	/// The item unlocks once this many levels have been played, tutorials not counted. For
	/// example 3 unlocks it after the third level, the one with absLevelNumber 2.
	/// </summary>
	public int unlocksAfterXLevelsPlayed;

	/// <summary>
	/// Run when the item is bought, undone when it is sold.
	/// </summary>
	public StoreAction storeAction = new StoreAction();
}

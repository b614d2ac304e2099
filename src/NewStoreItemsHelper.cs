/*
 * Tracks store items the player has not yet looked at, kept as single-column rows in a per-profile
 * table, and drives the new-item icons on the store button and on each item. Start must run before
 * any other call, because it opens the table and registers for store group changes.
 * addNewUnvisitedStoreItem adds ids. When a group holding one of them stays shown in the shop for
 * the minimum time, its rows are deleted and saved, and the button icon is refreshed.
 */
using UnityEngine;
using System.Linq;

public class NewStoreItemsHelper : MonoBehaviour
{
	public GameObject iconOnStoreButton;
	
	public UIStore store;

	public GameObject newItemsDownIcon;

	public GameObject newItemsUpIcon;

	public float minimumTimeUserNeedsToStayOnItemForIconRemoval = 1.25f;

	private SimpleDB database;
	private DBTable newStoreItems;

    public static NewStoreItemsHelper Instance { get; private set; }

	// Use this for initialization
	void Start ()
	{
        Instance = this;
		
		database = new PlayerPrefsSimpleDBImpl();
		
		// Each profile gets its own database name, so unvisited items are kept apart per profile.
		database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
		
		newStoreItems = database.getTable("newstoreitems");
		
		store.registerActiveStoreItemGroupChanged(onStoreItemGroupVisited);
	}
	
	public void addNewUnvisitedStoreItem(string unvisitedStoreItemId)
	{
		var unvisitedStoreItems = getUnvisitedStoreItems();
		// Duplicate ids are ignored, so this method adds at most one row per item.
		if(unvisitedStoreItems.contains(unvisitedStoreItemId))
		{
			return;	
		}
		
		newStoreItems.addRow(new string[]{unvisitedStoreItemId});
		
		database.updateTable(newStoreItems);
	}
	
	private void onStoreItemGroupVisited(StoreItem[] visitedStoreItemGroup)
	{
		if(!MapScreen.Instance.isShop)
		{
			return;
		}
		
		// Cancels any removal timer left by a previously shown group, so only a group the user
		// stays on for the full duration is cleared.
		LeanTween.cancel(gameObject);
		
		var storeItemGroupIds = visitedStoreItemGroup.asList().map(item => item.name).ToArray();

		var unvisitedStoreItems = getUnvisitedStoreItems();
		
		var groupContainsUnvisitedStoreItems = storeItemGroupIds.reduce((isNew,id) =>  isNew || unvisitedStoreItems.contains(id), false);
		
		if(!groupContainsUnvisitedStoreItems)
		{
			//abort, nothing to do here
			return;
		}
		
		// The value tween serves only as a timer; its completion after the minimum time performs
		// the removal.
		LeanTween.value(gameObject, 0f, 1f, minimumTimeUserNeedsToStayOnItemForIconRemoval).setOnComplete(() =>
        {
			storeItemGroupIds.forEach(visitedStoreItemId => 
            {
				
				foreach(var row in newStoreItems.getRows())
				{
					if(row[0] == visitedStoreItemId)
					{
						store.setNewItemIcon(visitedStoreItemId, false);
						newStoreItems.deleteRow(row);
						break;
					}
				}
			});
			
			database.updateTable(newStoreItems);

            updateIconOnStoreButton(getUnvisitedStoreItems());
		});
	}

	public void updateIcons()
	{
		var unvisitedStoreItems = getUnvisitedStoreItems();
		updateIconOnStoreButton(unvisitedStoreItems);
		updateIconsOnStoreItems(unvisitedStoreItems);
	}
	
	private void updateIconOnStoreButton(string[] unvisitedStoreItems)
	{
		var newUnvisitedStoreItemsExist = unvisitedStoreItems.Length > 0;
		
		iconOnStoreButton.SetActive(newUnvisitedStoreItemsExist);
	}
	
	private void updateIconsOnStoreItems(string[] unvisitedStoreItems)
	{
		store.clearAllNewItemIcons();

		unvisitedStoreItems.forEach(storeItemId => 
        {
			store.setNewItemIcon(storeItemId, true);
		});
	}

	public string[] getUnvisitedStoreItems()
	{
		var unvisitedStoreItems = new string[newStoreItems.getRows().Length]; 
		for(int i = 0; i < unvisitedStoreItems.Length; i++)
		{
			unvisitedStoreItems[i] = newStoreItems.getRow(i)[0]; 
		}
		return unvisitedStoreItems;
	}
}

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The store's items and the player's state for them, per profile. The table "store" in the
/// profile's database holds one row per item that was ever changed: (name, isBought, isLocked),
/// the flags written as "True"/"False". An item without a row is not bought, and is locked
/// unless it unlocks after 0 levels.
/// The Store works on the instances it is given and writes the loaded state into them, so every
/// holder of the same StoreItemEditor sees the current profile's state.
/// </summary>
public class Store {
	private const string TABLE_NAME = "store";
	private const int COLUMN_NAME = 0;
	private const int COLUMN_BOUGHT = 1;
	private const int COLUMN_LOCKED = 2;

	private StoreItem[] storeItems;
	private SimpleDB database;
	private DBTable storeTable;

	/// <summary>
	/// dbName is the profile's database, "_profile" + index.
	/// </summary>
	public Store(StoreItem[] items, string dbName) {
		storeItems = items ?? new StoreItem[0];

		database = new PlayerPrefsSimpleDBImpl();
		database.setDatabase(dbName);
		storeTable = database.getTable(TABLE_NAME);

		foreach (StoreItem item in storeItems) {
			DBRow row = findRow(item.name);
			if (row == null) {
				item.isBought = false;
				item.isLocked = item.unlocksAfterXLevelsPlayed > 0;
			}
			else {
				item.isBought = row.asBool(COLUMN_BOUGHT);
				item.isLocked = row.asBool(COLUMN_LOCKED);
			}
		}
	}

	/// <summary>
	/// The first tier of every group, groups by ascending orderInStore. The first tier carries the
	/// group's icon and is the one the carousel shows.
	/// </summary>
	public StoreItem[] getOnlyTopLevelStoreItems() {
		return storeItems
			.GroupBy(item => item.orderInStore)
			.OrderBy(group => group.Key)
			.Select(group => group.First())
			.ToArray();
	}

	/// <summary>
	/// The tiers of one group in buying order, i.e. in list order.
	/// </summary>
	public StoreItem[] getStoreItemsOfGroup(int orderInStore) {
		return storeItems.filter(item => item.orderInStore == orderInStore);
	}

	/// <summary>
	/// The item with this name (a localisation key), or null.
	/// </summary>
	public StoreItem getStoreItem(string name) {
		return storeItems.first(item => item.name == name);
	}

	/// <summary>
	/// Marks the item bought and saves it. Locked and already bought items are refused. The caller
	/// takes the price from the wallet and runs the item's action.
	/// </summary>
	public bool buy(StoreItem item) {
		if (item == null || item.isBought || item.isLocked) {
			return false;
		}

		item.isBought = true;
		writeRow(item);
		database.updateTable(storeTable);
		return true;
	}

	/// <summary>
	/// Marks the item not bought and saves it; null or an item not bought gives false. The caller
	/// refunds the price and undoes the item's action.
	/// </summary>
	public bool sell(StoreItem item) {
		if (item == null || !item.isBought) {
			return false;
		}

		item.isBought = false;
		writeRow(item);
		database.updateTable(storeTable);
		return true;
	}

	/// <summary>
	/// Unlocks every locked item whose level count has been reached and returns those items, in
	/// list order. Levels are counted as the map counts them: a level with stars or a recorded
	/// time is played, and the "tutorials" and "demobuild" locations do not count.
	/// </summary>
	public List<StoreItem> unlockAfterLevelPlayed() {
		int playedLevels = countPlayedLevels();

		List<StoreItem> newlyUnlocked = new List<StoreItem>();
		foreach (StoreItem item in storeItems) {
			if (item.isLocked && item.unlocksAfterXLevelsPlayed <= playedLevels) {
				unlockStoreItem(item, false);
				newlyUnlocked.Add(item);
			}
		}

		if (newlyUnlocked.Count > 0) {
			database.updateTable(storeTable);
		}
		return newlyUnlocked;
	}

	/// <summary>
	/// Unlocks one item. With save false the change waits in the table until the next save, so
	/// several unlocks are written at once.
	/// </summary>
	public void unlockStoreItem(StoreItem item, bool save) {
		if (item == null) {
			return;
		}

		item.isLocked = false;
		writeRow(item);
		if (save) {
			database.updateTable(storeTable);
		}
	}

	public void unlockAll() {
		setAllLocked(false);
	}

	public void lockAll() {
		setAllLocked(true);
	}

	/// <summary>
	/// Only the locks change; bought items stay bought.
	/// </summary>
	private void setAllLocked(bool locked) {
		foreach (StoreItem item in storeItems) {
			item.isLocked = locked;
			writeRow(item);
		}
		database.updateTable(storeTable);
	}

	private static int countPlayedLevels() {
		int playedLevels = 0;
		foreach (string location in LevelManager.getLocations()) {
			if (location.ToLower() == "tutorials" || location.ToLower() == "demobuild") {
				continue;
			}

			List<LevelInfo> infos = LevelManager.getLevelInfosByLocation(location);
			if (infos == null) {
				continue;
			}

			foreach (LevelInfo info in infos) {
				playedLevels += (info.numStars > 0 || info.timeNeeded > 0) ? 1 : 0;
			}
		}
		return playedLevels;
	}

	private DBRow findRow(string name) {
		return storeTable.getRows().first(row => row.columnCount > COLUMN_LOCKED && row[COLUMN_NAME] == name);
	}

	/// <summary>
	/// Copies the item's flags into its row, adding the row if missing. Nothing is saved here.
	/// </summary>
	private void writeRow(StoreItem item) {
		DBRow row = findRow(item.name);
		if (row == null) {
			storeTable.addRow(new string[] { item.name, item.isBought.ToString(), item.isLocked.ToString() });
			return;
		}

		row[COLUMN_BOUGHT] = item.isBought.ToString();
		row[COLUMN_LOCKED] = item.isLocked.ToString();
	}
}

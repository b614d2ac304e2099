using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerManager {

	private static GamePlayProperties gamePlayProperties;

	public PowerManager() {}

	/*
	 * default power properties:
	 * first key - platform: android, windows phone, ios, standalone
	 * second key - matchAmount: one slot
	 * third key - powername: hammer, slideColumn, slideRow, ...
	 * value - the power instance
	 */
	private static Dictionary<string, Dictionary<string, Dictionary<string, Power>>> defaultPowerProperties = new Dictionary<string, Dictionary<string, Dictionary<string, Power>>>();

	/*
	 * a dictionary of all the powerups and whether they are unlocked yet.
	 * key: the name of the power, i.e. identical with type.ToString().ToLower()
	 * value: true, if locked, false if unlocked
	 */
	private static Dictionary<string, bool> powerupsAreLocked = new Dictionary<string, bool>();

	public static void setGamePlayProperties(GamePlayProperties gamePlayProperties) {
		PowerManager.gamePlayProperties = gamePlayProperties;
	}


	/*
	 * Unlock/lock a power up.
	 */
	public static void unlockPower(string powername) {
		powerupsAreLocked[powername.ToLower()] = false;
	}
	public static void lockPower(string powername) {
		powerupsAreLocked[powername.ToLower()] = true;
	}


	/*
	 * Is the power up locked?
	 */
	public static bool isLocked(PowerType type) {
		bool value;
		if (!powerupsAreLocked.TryGetValue(type.ToString().ToLower(), out value)) {
			// Any name never recorded reads as locked, including ones absent from saved state.
			value = true; //by default each power is locked. when we hit the store we have to unlock them.
		}
		
		return value;
	}


	/*
	 * Get an unlocked possibility to append.
	 */
	public static List<string> getUnlockedPowers() {
		List<string> returnList = new List<string>();
		
		// Dictionary order is unspecified, so callers must not rely on the order of the returned
		// names.
		foreach (string powername in powerupsAreLocked.Keys) {
			if ((!string.IsNullOrEmpty(powername)) &&
			    false == powerupsAreLocked[powername]) {
				returnList.Add(powername);
			}
		}

		return returnList;
	}

	public static List<string> getLockedPowers() {
		List<string> returnList = new List<string>();
		
		foreach (string powername in powerupsAreLocked.Keys) {
			if (true == powerupsAreLocked[powername]) {
				returnList.Add(powername);
			}
		}
		
		return returnList;
	}

	/*
	 * Gets a random unlocked power that is not already present in the alreadyUsedPowers array and
	 * tempts maximum amountTries times to retrieve a non-duplicate power.
	 *
	 * if a non-duplicate is not found in the given amount of tries then PowerType.UNKNOWN is returned.
	 */
	public static PowerType getRandomUnlockedPowerNotInUse(WeightedPowerList weights, Power[] alreadyUsedPowers, int amountTries) {
		// With an empty unlocked set every try yields UNKNOWN, which is returned unless UNKNOWN is
		// itself in use.
		for (int i = 0; i < amountTries; i++) {
			PowerType candidate = getRandomUnlockedPower(weights);
			
			bool isAlreadyInUse = false;

			foreach (Power alreadyUsed in alreadyUsedPowers) {
				if (alreadyUsed.type == candidate) {
					isAlreadyInUse = true;
				}
			}
			
			if (isAlreadyInUse) {
				continue;
			}

			return candidate;
		}
		
		return PowerType.UNKNOWN;
	}


	public static PowerType getRandomUnlockedPower() {
		return getRandomUnlockedPower(WeightedPowerList.emptyList());
	}

	public static PowerType getRandomUnlockedPower(WeightedPowerList customWeights) {
		List<string> unlockedPowers = PowerManager.getUnlockedPowers();

		// we assign each power a weight of "1" unless told otherwise via the weightedPowerState
		Dictionary<string, double> powerWeightings = assignWeightings(unlockedPowers, customWeights);

		double maxNum = calcSumOfWeightings(powerWeightings);
		// Roulette pick over summed weights. Example: weights 1 and 3, sum 4; a roll of 2.5 skips
		// the first (2.5 > 1, leaves 1.5) and picks the second.
		double picked = UnityEngine.Random.value * maxNum;


		foreach (string power in powerWeightings.Keys) {

			if (picked <= powerWeightings[power]) {
				return PowerTypeExtensions.fromName(power);
			}

			picked -= powerWeightings[power];
		}

		// Reached when no power is unlocked, or when the sum is zero and the roll exceeds every
		// weight.
		return PowerType.UNKNOWN;
	}

	private static Dictionary<string, double> assignWeightings(List<string> unlockedPowers, WeightedPowerList customWeights) {
		Dictionary<string, double> weightings = new Dictionary<string, double>();

		unlockedPowers.forEach(power => {
			weightings[power] = 1;

			// Weights only apply to unlocked names; a weight for a locked power is ignored.
			if (customWeights.has(power)) {
				weightings[power] = customWeights.get(power);
			}
		});

		return weightings;
	}

	private static double calcSumOfWeightings(Dictionary<string, double> powerWeightings) {
		double sum = 0;

		foreach (double weight in powerWeightings.Values) {
			sum += weight;
		}

		return sum;
	}

	public static void load() {
		/*
		 * Load the locked/unlocked music, sound and power settings 
		 */
		loadUnlockedLockedState ();
	}
	
	/* 
	 * Loads the unlocked/locked state of the powers from the player prefs.
	 * If no explicit value is found then we assume that this is an initial start and
	 * use the values specified in the properties file.
	 */
	private static void loadUnlockedLockedState() {
		// Checked before the rebuild below writes both keys, so hasState still reflects whether
		// this profile had a save.
		bool hasState = 
			(PlayerPrefs.HasKey("_profile" + Profiles.currentActiveProfileIndex + "_lockedPowers") ||
			 PlayerPrefs.HasKey("_profile" + Profiles.currentActiveProfileIndex + "_unlockedPowers"));


		// rebuilds the saved state from the store, see below.
		doBrokenSaveStateCheck();

		// if this is the first time we are loading this or a reset is requested - initialize the initial lock states.
		if (!hasState || gamePlayProperties.ResetGamePlayPropertiesAtGameStart) {
			UnityEngine.Debug.Log ("PowerManager: resetting unlocked/locked powers to initial state");

			initializeFirstTimeLocks();
		}
		else {
			powerupsAreLocked.Clear();

			string lockedPowersState = PlayerPrefs.GetString("_profile" + Profiles.currentActiveProfileIndex + "_lockedPowers", string.Empty);
			
			string unlockedPowersState = PlayerPrefs.GetString("_profile" + Profiles.currentActiveProfileIndex + "_unlockedPowers", string.Empty);
		
			// An empty saved string splits to one empty entry, which is stored as an unlocked or
			// locked key; getUnlockedPowers skips it.
			string[] lockedPowers = lockedPowersState.Split (';');
			string[] unlockedPowers = unlockedPowersState.Split (';');
			
			foreach (string unlockedPower in unlockedPowers) {
				unlockPower(unlockedPower);
			}
			
			// Locked entries are applied last, so a name in both lists ends up locked.
			foreach (string lockedPower in lockedPowers) {
				lockPower(lockedPower);
			}
		}
	}

	/*
	 * Works around a broken saved/loaded state of the store items: the locked/unlocked
	 * powers are rebuilt from the bought state of the store's power unlock items.
	 */
	private static void doBrokenSaveStateCheck() {
		StoreItemEditor ed = StartScreen.storeItems;

		// Without store items the saved lists are left as they are.
		if (ed == null) {
			return;
		}

		Store store = new Store (ed.storeItems, "_profile" + Profiles.currentActiveProfileIndex);

		string unlockedPowersStr = string.Empty;
		string lockedPowersStr = string.Empty;

		ed.storeItems.forEach (item => {
			if (item.storeAction.storeAction == StoreAction.StoreActionType.UnlockPower) {
				if (store.getStoreItem(item.name).isBought) {
					unlockedPowersStr += item.storeAction.powerTypeParam.ToString().ToLower() + ";";
				}
				else {
					lockedPowersStr += item.storeAction.powerTypeParam.ToString().ToLower() + ";";
				}
			}
		});

		if (lockedPowersStr.Length > 0) {
			// Strips the trailing separator so the saved string has no empty last entry.
			lockedPowersStr = lockedPowersStr.Remove(lockedPowersStr.Length - 1);
		}
		
		if (unlockedPowersStr.Length > 0) {
			unlockedPowersStr = unlockedPowersStr.Remove(unlockedPowersStr.Length - 1);
		}

		PlayerPrefs.SetString("_profile" + Profiles.currentActiveProfileIndex + "_lockedPowers", lockedPowersStr);
		PlayerPrefs.SetString("_profile" + Profiles.currentActiveProfileIndex + "_unlockedPowers", unlockedPowersStr);
	}




	private static void parsePropertyLine(String line) {
		String[] parts = line.Split (',');
		// Expected layout: name, platform, match amount, initial, incremental, amount.
		if (parts.Length != 6) {
			throw new ApplicationException("PowerManager: while reading the default power properties an invalid line was encountered: " + line);
		}

		String powername = parts[0];
		String levelnum = "N/A";
		int initial = int.Parse(parts[3]);
		int incremental = int.Parse(parts[4]);
		string amount = parts[5];
		string parameter = string.Empty;

		Power power = new Power(PowerTypeExtensions.fromName(powername), GemType.NotSet, initial, incremental, amount, parameter);

		String platform = parts[1].Trim();
		String matchAmount = parts[2];

		if (!defaultPowerProperties.ContainsKey(platform)) {
			defaultPowerProperties[platform] = new Dictionary<string, Dictionary<string, Power>>();
		}

		if (!defaultPowerProperties[platform].ContainsKey(matchAmount)) {
			defaultPowerProperties[platform][matchAmount] = new Dictionary<string, Power>();
		}

		// Add throws on a duplicate power name within the same platform and match amount.
		defaultPowerProperties[platform][matchAmount].Add(powername, power);
	}

	public static void save() {
		string lockedPowersStr = string.Empty;
		string unlockedPowersStr = string.Empty;

		foreach (string powername in powerupsAreLocked.Keys) {

			if (true == powerupsAreLocked[powername]) {
				lockedPowersStr += powername + ";";
			}
			else {
				unlockedPowersStr += powername + ";";
			}
		
		}

		if (lockedPowersStr.Length > 0) {
			lockedPowersStr = lockedPowersStr.Remove(lockedPowersStr.Length - 1);
		}
		
		if (unlockedPowersStr.Length > 0) {
			unlockedPowersStr = unlockedPowersStr.Remove(unlockedPowersStr.Length - 1);
		}

		PlayerPrefs.SetString("_profile" + Profiles.currentActiveProfileIndex + "_lockedPowers", lockedPowersStr);
		PlayerPrefs.SetString("_profile" + Profiles.currentActiveProfileIndex + "_unlockedPowers", unlockedPowersStr);

		// Flushes to disk at once rather than waiting for application quit.
		PlayerPrefs.Save();
	}


	
	private static void initializeFirstTimeLocks() {

		foreach (GamePlayProperties.PowerUnlockedPair state in gamePlayProperties.InitialPowerLockStates) {
			if (state.unlocked) {
				unlockPower(state.powername);
			}
			else {
				lockPower(state.powername);
			}
		}

		// Saved right away, so the next load finds state and skips this first-time path.
		save();
	}
}

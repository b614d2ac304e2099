using UnityEngine;
using System.Linq;
using System;

public class SaveFileConversionTool : MonoBehaviour {
	void Awake() {
		// find out what current savefile version the player has
		var currentlyUsedSavefileVersion = findOutCurrentVersion();
		
		// do the hard work
		convertSaveFile(currentlyUsedSavefileVersion);
	}

	private string findOutCurrentVersion() {
		// check if current version got unlocked and saves set (Reg-2015-11-27 15:26)
		if (PlayerPrefs.HasKey("unlockedPowers")) {
			return "Reg-2015-11-27 15:26";
		}

		// check if there is any save file at all
		if (!PlayerPrefs.HasKey("_ver")) {
			return "N/A";
		}

		// other savefile version
		return PlayerPrefs.GetString("_ver", "N/A");
	}

	private void convertSaveFile(string currentlyUsedSavefileVersion) {
		if (currentlyUsedSavefileVersion == "Reg-2015-11-27 15:26") {
			convertFromOldRegistryToSaveFile();
			// Recursion stops only when the detected version matches no branch. The version
			// written by the conversion must never map back to a branch that leads to it, or this
			// never returns.
			convertSaveFile(findOutCurrentVersion()); // this does the recursive magic (converting from one version to the next as long as applicable)
		}
		else if (currentlyUsedSavefileVersion == "NEXT-VERSION-HERE") {
		}
	}

	private void convertFromOldRegistryToSaveFile() {
		var keys1 = new String[] // ones with "default_" that have to be removed from name
		{
			"default_achievements",
			"default_audioSettings",
			"default_newstoreitems",
			"default_player",
			"default_store",
			"default_tables",
			"default_tutorialAlreadyPlayed",
			
			"levelInfo",
			"lockedPowers",
			"unlockedPowers",
			
			"_lastLocation",
			"_lastLocation"
		};

		var keys2 = new String[] // ones without "default_" but just replace "_"
		{
			"_introTut",
			"PowerGemMatch4Type1",
			"PowerGemMatch4Type2",
			"PowerGemMatch4Type3",
			"PowerGemMatch4Type4",
			"PowerGemMatch4Type5",
			"PowerGemMatch4Type6",
			"PowerGemMatch4Type7",
			"tutorialAlreadyShown",
			
			"_cardCollectionTut",
			"_eogTut",
			"_lockAndalusia",
			"_lockCairo",
			"_lockGranada",
			"_lockLaguna Veneta",
			"_lockVenice"
		};

		// - keep quality
		PlayerPrefs.SetInt("_quality", PlayerPrefs.GetInt("_quality", 0));
		
		// - set ALL of the ints to _profile0_X
		keys2.forEach(key => {
			if (PlayerPrefs.HasKey(key)) {
				// Every underscore is removed. For example, "_lockCairo" becomes
				// "_profile0_lockCairo", and a space in a name is kept.
				PlayerPrefs.SetInt("_profile0_" + key.Replace("_", string.Empty), PlayerPrefs.GetInt(key));
			}
		});
		
		// - set ALL of the strings to _profile0_X
		keys1.forEach(key => {
			if (PlayerPrefs.HasKey(key)) {
				// The prefix is stripped before the underscores. For example, "default_player"
				// becomes "_profile0_player".
				PlayerPrefs.SetString("_profile0_" + key.Replace("default_", string.Empty).Replace("_", string.Empty), PlayerPrefs.GetString(key));
			}
		});

		// - set the profile to 0
		PlayerPrefs.SetInt("_curProfile", 0);
		PlayerPrefs.SetString("_profiles", "Jackie@;@@;@@;@@;@@;@");
		
		// - set the version of the savefile
		PlayerPrefs.SetString("_ver", "2015-11-27 15:26");

		// - delete all old keys
		keys1.forEach(key => PlayerPrefs.DeleteKey(key));
		keys2.forEach(key => PlayerPrefs.DeleteKey(key));
		
		// - save stuff to drive
		PlayerPrefs.Save();
	}
}

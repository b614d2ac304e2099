using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class represents the different profiles available for playing. 
/// Each saved profile will hold player's achievements, lives, levels played, etc.
/// </summary>
public class Profiles
{
	#region Properties and member variables
	
	public static List<string> profileNames;

	public static int currentActiveProfileIndex {
		get;
		private set;
	}
	#endregion

	#region Constructor
	static Profiles()
	{
		profileNames = new List<string>();
		loadProfiles();
	}
	#endregion

	#region Public Methods
	
	/// <summary>
	/// Order matters: the slot index must be set before the name check, achievement state, powers
	/// and levels are reloaded for that slot.
	/// </summary>
	public static void setActiveSlot(int index)
	{
		currentActiveProfileIndex = index;
		
		// An empty slot gets a default name and is saved, so the name list never stores an empty
		// entry for the active slot.
		if(string.IsNullOrEmpty(getCurrentProfileName()))
		{
			setProfileName(currentActiveProfileIndex, "Jackie");
		}
		
		updateProfiles();
		
		// Re-register achievements to enable loading a separate achievemets set for each profile.
		AchievementSystem.loadCodeStaticAchievements();
		
		// Reset all achievements to revealed so when comparing with original achievements the proper 
		// status messages are sent when unlock methods are called.
		ListExtensions.forEach( AchievementSystem.getAll(), (Achievement a) => { a.state = Achievement.State.Revealed; });
		
		// Copy original achievements to be able to detect the ones just loaded.
		AchievementSystem.setCopyAsOriginal();
		
		// Load new achievements state.
		AchievementSystem.loadStateFromProvider();
		// Load new profile's special powers state.
		PowerManager.load();
		LevelManager.load();
		// tell the player to request a new DB instance
		GameController.player.ResetDBInstance();
		MapScreen.currentLocation = string.Empty;
	}

	/// <summary>
	/// Empty slot names read as the default name, but the stored list keeps the empty string.
	/// </summary>
	public static string getCurrentProfileName()
	{
		string name = profileNames[currentActiveProfileIndex];
		return string.IsNullOrEmpty(name)?"Jackie":name;
	}
	
	public static void setProfileName(int slotIndex, string profileName)
	{
		profileNames[slotIndex] = profileName;
		updateProfiles();
	}
	
	/// <summary>
	/// Clears every piece of stored data for the slot: name, database, per-profile keys and
	/// unlocked special gems; it does not change the active slot.
	/// </summary>
	public static void deleteSlotContents(int slotIndex)
	{
		setProfileName(slotIndex, string.Empty);
		
		//delete database
		SimpleDB db = new PlayerPrefsSimpleDBImpl();
		db.setDatabase("_profile" +slotIndex);
		db.wipeout();
		
		//remove all authomatically managed PlayerPrefs keys
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_introTut");
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_levelInfo");
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_lockedPowers");
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_unlockedPowers");
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_cardCollectionTut");
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_tutorialAlreadyShown");
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_lastLocation");
		
		//free gems will have to be unlocked again
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch4Type1);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch4Type2);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch4Type3);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch4Type4);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch4Type5);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch4Type6);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatch5);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatchL);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatchT);
		PlayerPrefs.DeleteKey("_profile" + slotIndex + "_" + GemType.PowerGemMatchX);
		
		//save changes made to PlayerPrefs
		PlayerPrefs.Save();
	}
	
	#endregion

	#region Private & Protected Methods
	/// <summary>
	/// Names are joined with "@;@", so a name containing that sequence would split into extra slots
	/// on the next load.
	/// </summary>
	private static void updateProfiles()
	{
		PlayerPrefs.SetInt("_curProfile", currentActiveProfileIndex);
		PlayerPrefs.SetString("_profiles", ListExtensions.join(profileNames, "@;@"));
		
		PlayerPrefs.Save();
	}

	private static void loadProfiles()
	{
		currentActiveProfileIndex = PlayerPrefs.GetInt("_curProfile", 0);
		// The default holds five separators, which splits into six empty names, one per slot.
		profileNames = new List<string>(PlayerPrefs.GetString("_profiles", "@;@@;@@;@@;@@;@").Split(new string[]{"@;@"}, System.StringSplitOptions.None));
	}
	#endregion
}

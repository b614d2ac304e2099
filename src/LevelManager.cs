/*
 * Keeps a static list of LevelInfo per location name and saves it to PlayerPrefs under a
 * per-profile key as one string of '@'-terminated records. setGamePlayProperties must be called
 * before load and the other methods; checkClassState logs an error and makes them return early
 * otherwise. load either rebuilds the initial state, with only the first level of each location
 * unlocked, and saves it, or parses the saved string and adds any levels missing from it.
 * loadLevel turns a LevelInfo into a parsed Level from the location's level assets. Changes made
 * through updateLevelInfo or lock/unlock stay in memory until save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class LevelManager
{		
	
	private const char LEVEL_SEPARATION_TOKEN = '@';
	//either null or the GamePlayProperties to work on
	private static GamePlayProperties gamePlayProperties;
	
	public LevelManager()
	{
	}
	
	/// <summary>
	/// Each list's index is expected to equal the level number; updateLevelInfo and getLevelInfo
	/// index by it directly.
	/// </summary>
	private static Dictionary<string, List<LevelInfo>> locations = new Dictionary<string, List<LevelInfo>>();
	
	public static void setGamePlayProperties(GamePlayProperties gamePlayProperties) {
		LevelManager.gamePlayProperties = gamePlayProperties;
	}
	
	public static List<string> getLocations()
	{
		// Returns a copy of the keys, so callers cannot change the dictionary through it.
		return new List<string>(locations.Keys);
	}
	
	public static List<LevelInfo> getLevelInfosByLocation(string location)
	{
		if(!checkClassState()) {
			return null;
		}
		
		if(!locations.ContainsKey(location))
		{
			Debug.LogError("[LevelManager] tried to get an unknown location: '" + location + "'");
			
			// An unknown location gives a fresh empty list that is not stored.
			return new List<LevelInfo>();
		}
		return locations[location];
	}
	
	public static LevelInfo getLevelInfo(string location, int levelNumber)
	{
		// Levels outside the range of the location's list give null.
		if(levelNumber >= 0 && levelNumber < getLevelInfosByLocation(location).Count)
		{
			return getLevelInfosByLocation(location)[levelNumber];
		}
		return null;
	}
	
	public static void updateLevelInfo(LevelInfo levelInfo, bool saveImmediately = false)
	{
		if(!checkClassState()) {
			return;
		}
		
		// Requires the location to exist and levelNumber to be within its list; otherwise the
		// indexer throws.
		locations[levelInfo.location][levelInfo.levelNumber] = levelInfo;
		
		if(saveImmediately)
		{
			save();
		}
	}
	
	public static bool unlockLevel(string location, int levelNumber)
	{
		return setLockForLevel(location, levelNumber, false);
	}
	
	public static bool lockLevel(string location, int levelNumber)
	{
		return setLockForLevel(location, levelNumber, true);
	}
	
	private static bool setLockForLevel(string location, int levelNumber, bool locked)
	{
		// getLevelInfo returns the stored instance, so the lock change takes effect on it
		// directly. Nothing is saved here.
		LevelInfo newInfo = getLevelInfo(location, levelNumber);
		if(newInfo == null)
		{
			return false;
		}
		newInfo.isLocked = locked;
		updateLevelInfo(newInfo, false);
		return true;
	}
	
	public static Level loadLevel(LevelInfo levelInfo)
	{
		if(!checkClassState() || levelInfo == null) {
			return null;
		}
		
		for(int i = 0; i < gamePlayProperties.Locations.Length; ++i)
		{
			GamePlayProperties.Location location = gamePlayProperties.Locations[i];
			
			// Location names match case-sensitively here, while calcAbsLevelNumber ignores case.
			if(location.name.Equals(levelInfo.location))
			{
				if(levelInfo.levelNumber >= gamePlayProperties.Locations[i].levels.Length)
				{
					return null;
				}
				
				// The level JSON carries neither its number nor its location, so both are copied
				// from levelInfo.
				Level level = Level.parse(gamePlayProperties.Locations[i].levels[levelInfo.levelNumber]);
				level.number = levelInfo.levelNumber;
				level.location = levelInfo.location;
				return level;
			}
		}
		return null;
	}
	
	public static Level loadNextLevel(string location, int levelNumber)
	{
		// The temporary LevelInfo only carries location and number; past the last level loadLevel
		// returns null.
		return loadLevel(new LevelInfo(location, levelNumber+1));
	}
	
	public static bool isLocationFinished(string location)
	{
		if(!checkClassState()) {
			return false;
		}
		
		List<LevelInfo> levelInfos = getLevelInfosByLocation(location);
		foreach (LevelInfo li in levelInfos)
		{
			// A level is unfinished under the same test that isCompleted uses. An empty or unknown
			// location counts as finished.
			if(li.timeNeeded == 0 && li.numStars == 0)
			{
				return false;
			}
		}
		return true;
	}
	
	public static void load()
	{
		if(!checkClassState()) {
			return;
		}
		
		// The state is reset when this profile has no saved key yet, or when the properties ask
		// for a reset at every start.
		if(!PlayerPrefs.HasKey("_profile" + Profiles.currentActiveProfileIndex + "_levelInfo") || gamePlayProperties.ResetGamePlayPropertiesAtGameStart)
		{
			Debug.Log("[LevelManager]: resetting unlocked/locked levels to initial state");
			
			// set initial status (e.g. which levels are unlocked at the beginning of the game)
            resetLevelStates();
            save();
		} else { 
			loadLevelStates();
		}
	}

	private static void resetLevelStates() {
		locations = new Dictionary<string, List<LevelInfo>>();
		foreach(GamePlayProperties.Location locationObject in gamePlayProperties.Locations)
		{
			List<LevelInfo> levelInfos = new List<LevelInfo>();
			for(int i = 0; i < locationObject.levels.Length; ++i)
			{
				// Only index 0 starts unlocked in each location.
				bool shouldLock = i != 0;
				LevelInfo newLevel = new LevelInfo(locationObject.name, i, shouldLock);
				
				TextAsset levelFile = locationObject.levels[i];
				// Every level asset is parsed just to copy its gameMode into the saved record.
				Level level = Level.parse(levelFile);
                newLevel.gameMode = level.gameMode;
				
				levelInfos.Add(newLevel);
			}
			locations[locationObject.name] = levelInfos;
		}
	}
	
	public static int calcAbsLevelNumber(LevelInfo li) {
		var location = gamePlayProperties.Locations.first ( 
			(l) => l.name.ToLower() == li.location.ToLower());
		// Example: a location unlocked after 10 levels, with level 2, gives absolute number 12.
		return location.unlocksAfterXLevels+li.levelNumber;
	}

	private static void loadLevelStates()
	{
		locations.Clear();
		string levelPrefsString = PlayerPrefs.GetString("_profile" + Profiles.currentActiveProfileIndex + "_levelInfo", string.Empty);
		// The trailing '@' written by save leaves an empty last piece.
		string[] levelStrings = levelPrefsString.Split(LEVEL_SEPARATION_TOKEN);
		foreach(string i in levelStrings)
		{
			if(i.Length == 0) /* In case we find one of several separation tokens in the savefile */
			{
				continue;
			}
			// Records are added in saved order; save writes each list in index order, so indices
			// line up with level numbers.
			LevelInfo newLevelInfo = LevelInfo.parse(i);
			if(newLevelInfo != null)
			{
				if(!locations.ContainsKey(newLevelInfo.location))
				{
					locations[newLevelInfo.location] = new List<LevelInfo>();
				}
                locations[newLevelInfo.location].Add(newLevelInfo);
			}
		}
		
        // Adds levels that exist in the properties but not in the save, locked except index 0;
        // e.g. 5 saved and 8 defined add levels 5, 6 and 7. Saved locations missing from the
        // properties are kept.
        gamePlayProperties.Locations.forEach((location) => {
            if (!locations.ContainsKey(location.name)) locations.Add(location.name, new List<LevelInfo>());
			if(locations[location.name].Count != location.levels.Length)
			{
				for(int i = locations[location.name].Count; i < location.levels.Length; ++i){
					bool locked = i != 0;
					LevelInfo newLevel = new LevelInfo(location.name, i, locked);
					locations[location.name].Add(newLevel);
				}
			}
		} );
	}
	
	public static void save()
	{
		string saveFile = string.Empty;
		foreach(string location in locations.Keys){
			foreach(LevelInfo levelInfo in locations[location])
			{
				string levelKey = location + "_" + levelInfo.levelNumber;
				string levelValue = levelInfo.asStorableText();
				// Each record reads
				// "location_n;isLocked;timeNeeded;...;levelCardAlreadyUnlocked;@".
				saveFile += levelKey + ";" + levelValue + LEVEL_SEPARATION_TOKEN;
			}
		}
		PlayerPrefs.SetString("_profile" + Profiles.currentActiveProfileIndex + "_levelInfo", saveFile);
		// Saving also writes the preferences to disk.
		PlayerPrefs.Save();
	}
	
	private static bool checkClassState() {
		if(gamePlayProperties == null)
		{
			Debug.LogError ("[LevelManager] UPS, did you not start at the LocationSelectionScreen or at the MainGameScreen? Then manually set the gamePlayProperties and call load().");
			
			return false;
		}
		
		return true;
	}
}

/*
 * Holds tunable gameplay settings as a Unity asset: locations, star mode, power setup and scoring
 * values that the game controller and matches read. getLocationByName compares names
 * case-insensitively and returns null when none matches.
 */
using UnityEngine;

public class GamePlayProperties : ScriptableObject {
	public Location[] Locations;
	public StarCalculation starCalculation;
	public PowerSlot[] PowerSlots;
	public PowerUnlockedPair[] InitialPowerLockStates;
	public bool ResetGamePlayPropertiesAtGameStart;
	
	public int Match3Points = 1000;
	public int Match4Points = 2000;
	public int Match5Points = 3000;
	public int MatchLPoints = 4000;
	public int MatchTPoints = 4000;
	public int MatchXPoints = 4000;
	public int MatchLockAndKeyPoints = 4000;
	public int BombPointsPerMatch = 500;

	/// <summary>
	/// Cap on the bonus multiplier, and the seconds without a score after which it resets.
	/// </summary>
	public int MaxMultiplier = 5;
	public float PointMultiplierResetTime = 1.0f;
    
    public bool canGemDropSpecialGems = true;
    public bool disableMatchLTX = false;

    /// <summary>
    /// Chance from 0 to 1, compared with Random.value when a cascade match could drop a stopwatch.
    /// </summary>
    public float StopWatchSpawnProbability;
    public float cascadiaStopWatchFreezeTime = 5.0f;
    /// <summary>
    /// Seconds the clock freezes after each time-bonus step during a cascade.
    /// </summary>
    public float cascadiaTimeFreezeAdditionalTime;

    public float gemMatchSpoilerMaxETATime = 0.1f;

	public GamePlayProperties() {}
	
	public Location getLocationByName ( string location ) {
		foreach ( var loc in Locations ) {
			if ( loc.name.ToLower() == location.ToLower() ) {
				return loc;
			}
		}
		return null;
	}
	
	[System.Serializable]
	public class Location {
		public string name;
		public TextAsset[] levels;
		public string musicName;
		public int unlocksAfterXLevels;
	}
	
	[System.Serializable]
	public class PowerSlot {
		public string prefix;
		public Color color;
		public int type;
	}
	
	[System.Serializable]
	public class PowerUnlockedPair {
		public string powername;
		public bool unlocked;
	}
	
	public enum StarCalculation {
		TimeBased,
		ScoreBased
	}
}

/*
 * Holds one level's saved progress and converts it to and from a semicolon-separated record.
 * LevelManager adds a "location_number" key in front of asStorableText's output and passes the
 * whole record back to parse. absLevelNumber and doesUnlockPowerInStore are each worked out on
 * first read and cached for the life of the object.
 */
using System;

using UnityEngine;

public class LevelInfo
{
	public int levelNumber { get; private set; }
	public string location { get; private set; }

	public bool isLocked { get; set; }
	public float timeNeeded { get; set; }
	
	public int numMoves { get; set; }
	public int numStars { get; set; }
	public int numMatches { get; set; }

	public int bestScore { get; set; }
    public GameModes gameMode { get; set; }
	public string[] unlockedAchievements { get; set; }

	public int amountOfEarnedCards { get; set; }
	public bool levelCardAlreadyUnlocked { get; set; }
	public int previousWalletAmount { get; set; }

	public LevelInfo(string location, int levelNumber)
	{
		this.location = location;
		this.levelNumber = levelNumber;
		this.timeNeeded = 0;
		this.numStars = 0;
		this.bestScore = 0;
		this.numMoves = 0;
		this.numMatches = 0;
        this.gameMode = GameModes.Normal;
		this.amountOfEarnedCards = 0;
		this.levelCardAlreadyUnlocked = false;
	}
	
	/// <summary>
	/// Unlike the other constructor, this one leaves gameMode at the enum's default value.
	/// </summary>
	public LevelInfo(string location, int levelNumber, bool isLocked)
	{
		this.location = location;
		this.levelNumber = levelNumber;
		this.isLocked = isLocked;
		this.timeNeeded = 0;
		this.numStars = 0;
		this.numMatches = 0;
		this.numMoves = 0;
		this.bestScore = 0;
		this.levelCardAlreadyUnlocked = false;
	}
	
	public bool isCompleted
	{
		get
		{
			// A level counts as completed once it has a recorded time or at least one star.
			return timeNeeded > 0 || numStars > 0;
		}
	}

	private int? _absLevelNumber;
	public int absLevelNumber{
		get{
			// Computed once via LevelManager, which needs gamePlayProperties to be set before the
			// first read.
			if (!_absLevelNumber.HasValue) {
				_absLevelNumber = LevelManager.calcAbsLevelNumber( this );
			}
			return _absLevelNumber.Value;
		}
	}

	private bool? _doesUnlockPowerInStore;
	public bool doesUnlockPowerInStore {
		get{
			if (!_doesUnlockPowerInStore.HasValue) {
				// Needs an active object named "StorePanel" with a UIStore component when first
				// read. The result is cached afterwards.
				StoreItem[] items = 
					GameObject.Find ("StorePanel").GetComponent<UIStore> ().storeItems.storeItems.filter (
					si => si.storeAction.storeAction == StoreAction.StoreActionType.UnlockPower);
				_doesUnlockPowerInStore = items.first(  
					si => si.unlocksAfterXLevelsPlayed == this.absLevelNumber+1) != null;
			}
			return _doesUnlockPowerInStore.Value;
		}
	}

	public string asStorableText()
	{
		// The field order must match parse's tokens 1 to 9. The trailing ';' adds an empty final
		// token, which parse ignores.
		return isLocked + ";" + timeNeeded + ";" + numStars + ";" + bestScore + ";"+ gameMode + ";" + numMoves + ";" + numMatches + ";" + amountOfEarnedCards+";"+levelCardAlreadyUnlocked+";";
	}
	
	public static LevelInfo parse(string txt) {
		try{
			// Token 0 is the "location_number" key. The location is the text before the first
			// underscore, and the number follows it.
			string[] tokens = txt.Split(';');
			string[] keys = tokens[0].Split('_');
			string location = keys[0];
			string strLevel = keys[1];
			int levelNumber = int.Parse(strLevel);
			
			LevelInfo newLevel = new LevelInfo(location, levelNumber);
            newLevel.isLocked = bool.Parse(tokens[1]);
            newLevel.timeNeeded = float.Parse(tokens[2]);
            newLevel.numStars = int.Parse(tokens[3]);
            newLevel.bestScore = int.Parse(tokens[4]); 
            newLevel.gameMode = GameModesExtension.fromString(tokens[5]);
            newLevel.numMoves = int.Parse(tokens[6]);
            newLevel.numMatches = int.Parse(tokens[7]);
            newLevel.amountOfEarnedCards = int.Parse(tokens[8]);
            newLevel.levelCardAlreadyUnlocked = bool.Parse(tokens[9]);
			
			return newLevel;
		}catch(Exception){
			MapScreen.levelWorkAroundFix = true;
		} 
		return null;
	}
}

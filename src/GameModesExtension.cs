/*
 * Converts stored mode names to GameModes and builds the controller for a mode. fromString is
 * case-insensitive and maps any unrecognised name to Normal. Only Normal, TimeLimited, MoveLimited
 * and LockAndKey get their own controller; every other mode falls back to
 * GameModeControllerNormal.
 */
using System;

public static class GameModesExtension {

	public static GameModes fromString(string source) {
		// Lowercasing makes "TimeLimited" and "timelimited" equal; a null source throws
		// NullReferenceException here.
		switch (source.ToLower()) {
		case "normal": return GameModes.Normal;
		case "tutorial": return GameModes.Tutorial;
		case "movelimited": return GameModes.MoveLimited;
		case "timelimited": return GameModes.TimeLimited;
		case "frozentiles": return GameModes.FrozenTiles;
		case "matchpuzzler": return GameModes.MatchPuzzler;
		case "offbottom": return GameModes.OffBottom;
		case "lockandkey": return GameModes.LockAndKey;
		default: return GameModes.Normal;
		}
	}

	public static GameModeController CreateGameModeController(GameModes mode) {
		GameModeController result = null;
		
		// Tutorial, FrozenTiles, MatchPuzzler and OffBottom reach the default branch.
		switch (mode)
		{
			case GameModes.Normal: result = new GameModeControllerNormal();
				break;
				
			case GameModes.TimeLimited: result = new GameModeControllerTimeLimited();
				break;
				
			case GameModes.MoveLimited: result = new GameModeControllerMoveLimited();
				break;
				
			case GameModes.LockAndKey: result = new GameModeControllerLockAndKey();
				break;
			
			default: result = new GameModeControllerNormal();
				break;
		}
		return result;
	}
	
}

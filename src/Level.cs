/*
 * Builds a Level from a map JSON holding width, height, a properties object, tilesets and layers.
 * Level settings come from properties, and each missing setting gets its own default. Tileset tile
 * properties are collected into two lookups, from global tile id to gem name and from global tile
 * id to tile name. Every layer's data array is then read cell by cell into the tiles and gems
 * arrays, and cells that no layer filled become empty strings. Star thresholds are read last.
 */
using System;
using System.Linq;

using UnityEngine;
using SimpleJSON;

public class Level {
	
	public int number { get; set; }
	public string location { get; set; }

	public int width { get; private set; }
	public int height { get; private set; }

	/// <summary>
	/// Derived from gameMode, so a tutorial level is one whose gameMode property parsed to
	/// Tutorial.
	/// </summary>
	public bool isTutorialLevel {
		get {
			return gameMode == GameModes.Tutorial;
		}
	}
	public GameModes gameMode { get; private set; }
	public int maximumAllowedMoves { get; private set; }
	public int maximumTimeToFinish { get; private set; }
	
	public int numberOfKeysOnLock { get; private set; }
	public int minimumNumberOfKeys { get; private set; }
	public int maximumNumberOfKeys { get; private set; }

	public PowerType[] minimumRequiredUnlockedPowers { get; private set; }
	public PowerType[] forbiddenPowers { get; private set; }
	public PowerType[] fixedPowers { get; private set; }

	public int amountChoosablePowers { get; private set; }
	public int amountOfGemTypes { get; private set; }
	public PowerType[] finalPowers { get; set; }
	public int powerParamInitialGemsNeeded { get; private set; }
	public int powerParamIncrementalValue { get; private set; }
	public int powerParamAmount { get; private set; }

	public string[] tiles { get; private set; }
	public string[] gems { get; private set; }

	public int star1 { get; private set; }
	public int star2 { get; private set; }
	public int star3 { get; private set; }
	
	public static Level parse(string json)
	{
		Level level = new Level();
		
		// Both maps are keyed by the global tile id as text (firstgid plus local id), because
		// layer data holds global ids.
		System.Collections.Generic.Dictionary<string, string> gids = new System.Collections.Generic.Dictionary<string, string>();
		System.Collections.Generic.Dictionary<string, string> tileIds = new System.Collections.Generic.Dictionary<string, string>();
		
		JSONClass node = JSON.Parse(json).AsObject;

		level.width = node["width"].AsInt;
		level.height = node["height"].AsInt;

		JSONClass levelProperties = node["properties"].AsObject;

		// Absent gameMode gives Normal, and so does an unrecognised name, through fromString.
		if (levelProperties.Has("gameMode")) { 
			level.gameMode = GameModesExtension.fromString(levelProperties["gameMode"].Value);
		}else level.gameMode = GameModes.Normal;

		// A value of 0 means the property was absent.
		level.maximumAllowedMoves = levelProperties.Has("maximumAllowedMoves") ? levelProperties["maximumAllowedMoves"].AsInt : 0;
		level.maximumTimeToFinish = levelProperties.Has("maximumTimeToFinish") ? levelProperties["maximumTimeToFinish"].AsInt : 0;

		// LockAndKey
		level.numberOfKeysOnLock = levelProperties.Has("numberOfKeysOnLock") ? levelProperties["numberOfKeysOnLock"].AsInt : 0;
		level.minimumNumberOfKeys = levelProperties.Has("minimumNumberOfKeys") ? levelProperties["minimumNumberOfKeys"].AsInt : 0;
		// Unlike the other key settings, the maximum defaults to 1 instead of 0.
		level.maximumNumberOfKeys = levelProperties.Has("maximumNumberOfKeys") ? levelProperties["maximumNumberOfKeys"].AsInt : 1;

		// Each power list is a comma-separated string; an absent property yields an empty array,
		// never null.
		level.minimumRequiredUnlockedPowers = parseOneOrMultiPowerString(levelProperties.Has("minimumRequiredUnlockedPowers") ? levelProperties["minimumRequiredUnlockedPowers"].Value : string.Empty);
		level.forbiddenPowers = parseOneOrMultiPowerString(levelProperties.Has("forbiddenPowers") ? levelProperties["forbiddenPowers"].Value : string.Empty);
		level.fixedPowers = parseOneOrMultiPowerString(levelProperties.Has("fixedPowers") ? levelProperties["fixedPowers"].Value : string.Empty );
		
		level.amountOfGemTypes = levelProperties.Has("amountOfGemTypes") ? levelProperties["amountOfGemTypes"].AsInt : 4;
		// Any value below 2, including an explicit 0 or a negative one, is replaced by 4, not by
		// 2.
		if (level.amountOfGemTypes < 2) { // at least two types are required
			level.amountOfGemTypes = 4;
		}

		// The default uses amountOfGemTypes after that correction, so 5 gem types and no setting
		// give 5 choosable powers.
		level.amountChoosablePowers = levelProperties.Has("amountChoosablePowers") ? levelProperties["amountChoosablePowers"].AsInt : level.amountOfGemTypes;
		
		// Defaults when absent: 6 initial gems, an increment of 2 and an amount of 10.
		level.powerParamInitialGemsNeeded = levelProperties.Has("powerParamInitialGemsNeeded") ? levelProperties["powerParamInitialGemsNeeded"].AsInt : 6;
		level.powerParamIncrementalValue = levelProperties.Has("powerParamIncrementalValue") ? levelProperties["powerParamIncrementalValue"].AsInt : 2;
		
		level.powerParamAmount =  levelProperties.Has("powerParamAmount") ? levelProperties["powerParamAmount"].AsInt : 10;
			
		JSONArray tilesets = node["tilesets"].AsArray;
		
		for (int i = 0; i < tilesets.Count; i++) {
			JSONNode set = tilesets[i];
			int firstgid = set["firstgid"].AsInt;
			JSONClass tileproperties = set["tileproperties"].AsObject;
			foreach (string e in tileproperties.Keys) {				
				// Tileset keys are local ids; e.g. firstgid 1 and key "3" give global id 4. Two
				// tilesets producing the same global id make Dictionary.Add throw
				// ArgumentException.
				int newValue = firstgid + int.Parse(e);
				
				string tileId = newValue.ToString();
				JSONClass tile = tileproperties[e].AsObject;
				
				if (tile.Has("gem")) {
					gids.Add(tileId, tile["gem"]);
				}
				if (tile.Has("tile")) {
					tileIds.Add(tileId, tile["tile"]);
				}
			}
		}
		
		JSONArray layers = node["layers"].AsArray;
		
		// Both arrays are indexed by position in a layer's data array, so a layer holding more
		// than width*height entries throws IndexOutOfRangeException.
		level.tiles = new string[level.width * level.height];
		level.gems = new string[level.width * level.height];
		
		for (int i = 0; i < layers.Count; i++) {
			JSONArray dataNode = layers[i].AsObject["data"].AsArray;
			for (int j = 0; j < dataNode.Count; j++) {
				// Ids with no tile or gem property, such as empty cells, match no key and leave
				// the cell unchanged.
				string tileId = dataNode[j];
				
				string foundTile;
				if (!tileIds.TryGetValue(tileId, out foundTile)) {
					foundTile = string.Empty;
				}
				// Only a found name overwrites the cell. If layer 0 puts tile "ice" at cell 5 and
				// layer 1 has only a gem there, the tile stays "ice".
				if (foundTile != string.Empty) {
					level.tiles[j] = foundTile;
				}
				
				string foundGem;
				if (!gids.TryGetValue(tileId, out foundGem)) {
					foundGem = string.Empty;
				}
				if (foundGem != string.Empty) {
					level.gems[j] = foundGem;
				}
			}
		}
		
		// Cells that no layer set become string.Empty, so callers never see null in tiles or gems.
		for (int i = 0; i < level.tiles.Length; i++) {
			if (level.tiles[i] == null) {
				level.tiles[i] = string.Empty;
			}
		}
		for (int i = 0; i < level.gems.Length; i++) {
			if (level.gems[i] == null) {
				level.gems[i] = string.Empty;
			}
		}
		
		readStars(level, levelProperties);
		
		return level;
	}
	
	public static Level parse(TextAsset jsonAsset)
	{
		return parse(jsonAsset.text);
	}

	/// <summary>
	/// Splitting drops empty pieces and Trim removes spaces; e.g. "a, b,," yields "a" and "b".
	/// Names that fromName maps to UNKNOWN are dropped.
	/// </summary>
	private static PowerType[] parseOneOrMultiPowerString(string str) {
		if (string.IsNullOrEmpty(str)) return new PowerType[0];

		return str.Split (new string[] { "," }, StringSplitOptions.RemoveEmptyEntries) //split strings
			.asList () //convert array to list
				.map ((e) => e.Trim ().fromName ()) //convert name to PowerType
				.filter ((e) => e != PowerType.UNKNOWN) //filter unknown powers
				.ToArray (); //convert to array
	}
	
	/// <summary>
	/// Each missing star property logs a warning and falls back to 300, 180 or 90.
	/// </summary>
	private static void readStars(Level level, JSONClass levelProperties)
	{				
		// read values from levelProperties, so level designers can change the values within tiled
		if (!levelProperties.Has("star1")) {
			Debug.LogWarning("The current level does not have a 'star1' property. Defaulting to 300.");
			level.star1 = 300;
		} else {
			level.star1 = levelProperties["star1"].AsInt;
		}
		
		if (!levelProperties.Has("star2")) {
			Debug.LogWarning("The current level does not have a 'star2' property. Defaulting to 180.");
			level.star2 = 180;
		} else {
			level.star2 = levelProperties["star2"].AsInt;
		}
		
		if (!levelProperties.Has("star3")) {
			Debug.LogWarning("The current level does not have a 'star3' property. Defaulting to 90.");
			level.star3 = 90;
		} else {
			level.star3 = levelProperties["star3"].AsInt;
		}
	}
}

/*
 * Describes a store preview board as two comma-separated strings of 64 codes each, one for tiles
 * and one for gems, and turns them into per-cell arrays on demand. getTiles and getGems each
 * remove newlines and spaces, split on commas, require exactly 64 entries, and map each code
 * through a fixed chain of comparisons. The two strings are parsed independently, so the methods
 * can be called in any order.
 */
using System;
using UnityEngine;

[System.Serializable]
public class StoreAnimationInfos {
	/// <summary>
	/// Every parsed non-empty string must yield exactly this many entries; a trailing comma after
	/// the 64th code makes 65 and throws.
	/// </summary>
	private const int boardSize = 64;

	public string[] applicableToStoreItemIds;
	[TextArea(8, 8)]
	public string tiles; // N=Normal, B=Empty, L1=Caged, L2=Caged2, L3=Caged3, D=Damaged, L=KeyedLock
	[TextArea(8, 8)]
	public string gems; // 1..7=Type1..7, L=MatchL, T=MatchT, X=MatchX, B1..B7=Match4Type1..7, P=Match5, K=Key
	public UIFakePowerUsage assignedToolAnimation;
	public UIFakePowerUsage backupToolAnimation;

	/// <summary>
	/// True as soon as assignedToolAnimation is set; backupToolAnimation is not consulted.
	/// </summary>
	public bool isToolAnimation {
		get {
			return assignedToolAnimation != null;
		}
	}

	public TileState[] getTiles() {
		TileState[] tileStates = new TileState[boardSize];
		// An empty or null string gives a board of 64 Normal tiles instead of throwing.
		if (string.IsNullOrEmpty(tiles)) {
			for (int i = 0; i < boardSize; i++) {
				tileStates[i] = TileState.Normal;
			}
			return tileStates;
		}

		string[] splitted = tiles.Replace("\n", string.Empty).Replace(" ", string.Empty).Split(',');

		if (splitted.Length != boardSize){
			throw new ApplicationException("[StoreAnimationInfo] expected to have '" + boardSize + "' tiles set in the 'tiles'-string, but was '" + splitted.Length + "'!");
		}
		for (int i = 0; i < boardSize; i++){
			// Codes outside the chain, such as lowercase "n" or a leftover carriage return, keep
			// this Normal default.
			var type = TileState.Normal;
			if (splitted[i] == "N"){
				type = TileState.Normal;
			} else if (splitted[i] == "B"){
				type = TileState.Empty;
			} else if (splitted[i] == "L1"){
				type = TileState.Caged;
			} else if (splitted[i] == "L2"){
				type = TileState.Caged2;
			} else if (splitted[i] == "L3"){
				type = TileState.Caged3;
			} else if (splitted[i] == "D"){
				type = TileState.Damaged;
			} else if (splitted[i] == "L"){
				type = TileState.KeyedLock;
			}
			tileStates[i] = type;
		}
		return tileStates;
	}

	public GemType[] getGems() {
		GemType[] gemTypes = new GemType[boardSize];
		// Empty input fills all 64 cells with PowerGemMatch5, whereas getTiles falls back to
		// Normal.
		if (string.IsNullOrEmpty(gems)) {
			for (int i = 0; i < boardSize; i++) {
				gemTypes[i] = GemType.PowerGemMatch5;
			}
			return gemTypes;
		}

		string[] splitted = gems.Replace("\n", string.Empty).Replace(" ", string.Empty).Split(',');
		
		if (splitted.Length != boardSize){
			throw new ApplicationException("[StoreAnimationInfo] expected to have '" + boardSize + "' gems set in the 'gems'-string, but was '" + splitted.Length + "'!");
		}
		for (int i = 0; i < boardSize; i++){
			// Trim also strips tabs and carriage returns that the newline and space replacement
			// leaves behind.
			splitted[i] = splitted[i].Trim();
		}
		for (int i = 0; i < boardSize; i++){
			// Unrecognised codes stay NotSet, so "8" or "b1" produces a NotSet cell rather than an
			// error.
			var type = GemType.NotSet;
			if (splitted[i] == "1"){
				type = GemType.Type1;
			} else if (splitted[i] == "2"){
				type = GemType.Type2;
			} else if (splitted[i] == "3"){
				type = GemType.Type3;
			} else if (splitted[i] == "4"){
				type = GemType.Type4;
			} else if (splitted[i] == "5"){
				type = GemType.Type5;
			} else if (splitted[i] == "6"){
				type = GemType.Type6;
			} else if (splitted[i] == "7"){
				type = GemType.Type7;
			} else if (splitted[i] == "L"){
				type = GemType.PowerGemMatchL;
			} else if (splitted[i] == "T"){
				type = GemType.PowerGemMatchT;
			} else if (splitted[i] == "X"){
				type = GemType.PowerGemMatchX;
			} else if (splitted[i] == "B1"){
				type = GemType.PowerGemMatch4Type1;
			} else if (splitted[i] == "B2"){
				type = GemType.PowerGemMatch4Type2;
			} else if (splitted[i] == "B3"){
				type = GemType.PowerGemMatch4Type3;
			} else if (splitted[i] == "B4"){
				type = GemType.PowerGemMatch4Type4;
			} else if (splitted[i] == "B5"){
				type = GemType.PowerGemMatch4Type5;
			} else if (splitted[i] == "B6"){
				type = GemType.PowerGemMatch4Type6;
			} else if (splitted[i] == "B7"){
				type = GemType.PowerGemMatch4Type7;
			} else if (splitted[i] == "P"){
				type = GemType.PowerGemMatch5;
			} else if (splitted[i] == "K"){
				type = GemType.Key;
			}
			gemTypes[i] = type;
		}

		return gemTypes;
	}
}

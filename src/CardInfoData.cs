using UnityEngine;

/// <summary>
/// What a card of the card collection stands for, set when the card is made: whether it is
/// locked or an achievement card, and the location, first level and piece counts that pick its
/// story snippets.
/// </summary>
public class CardInfoData : MonoBehaviour
{
	public bool isLocked;
	public bool isAchievement;

	/// <summary>
	/// Location name in lower case without spaces, as used in snippet keys.
	/// </summary>
	public string location;

	/// <summary>
	/// Level number of the first snippet; page n of the card shows snippet startLevelNum + n.
	/// </summary>
	public int startLevelNum;

	public int numPieces;
	public int numUnlockedPieces;
}

/// <summary>
/// Four texture keys numbered by position; CardBronze is 0, the default.
/// </summary>
public enum LSSTextures {
	CardBronze,
	CardSilver,
	CardGold,
	Background
}

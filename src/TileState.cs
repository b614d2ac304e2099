/// <summary>
/// Seven tile states; Normal is 0, the default for unset tile fields.
/// </summary>
public enum TileState { Normal, Damaged, Caged, Caged2, Caged3, Empty, KeyedLock }

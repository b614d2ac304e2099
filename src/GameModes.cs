/// <summary>
/// A level's game mode, stored by name (LevelInfo.asStorableText, GameModesExtension.fromString).
/// </summary>
public enum GameModes
{
    Normal,
    Tutorial,
    MoveLimited,
    TimeLimited,
    FrozenTiles,
    MatchPuzzler,
    OffBottom,
    LockAndKey,
    Clean
}

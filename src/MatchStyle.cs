/// <summary>
/// Two match styles; Bomb is value 0, so it is default.
/// </summary>
public enum MatchStyle
{
    Bomb,
    Generic
}

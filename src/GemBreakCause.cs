/// <summary>
/// What broke a gem; a break that names no cause is a normal match.
/// </summary>
public enum GemBreakCause
{
    NormalMatch,
    Bomb,
    Hammer
}

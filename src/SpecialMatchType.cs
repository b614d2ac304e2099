/// <summary>
/// Shape-based match kinds; Nothing is value 0, the default when unset.
/// </summary>
public enum SpecialMatchType
{
    Nothing, MatchL, MatchT, MatchX
}

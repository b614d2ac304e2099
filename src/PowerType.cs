/// <summary>
/// Twelve power kinds and markers; Hammer, not NotSet, is value 0 and the default.
/// </summary>
public enum PowerType
{
    Hammer,
    Bomb,
    SlideRow,
    SlideColumn,
    SlidePuzzle,
    Frenzy,
    Rotate2,
    Rotate3,
    Rotate4,
    RANDOM,
    UNKNOWN,
    NotSet
}

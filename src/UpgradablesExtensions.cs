/// <summary>
/// Maps power types and special gem types to the Upgradables category used to look up upgrades,
/// through two `from` extension methods. Rotate2, Rotate3 and Rotate4 share PowerRotate, the seven
/// Match4 gem variants share Match4, and the L, T and X gems share MatchLTX. Frenzy, the two slide
/// types, SlidePuzzle, Hammer and Match5 each have their own category. Any other value maps to
/// Upgradables.Unknown.
/// </summary>
public static class UpgradablesExtensions
{
    public static Upgradables from(this PowerType type) {
        switch (type)
        {
            case PowerType.Frenzy:
                return Upgradables.PowerFrenzy;
            
            case PowerType.Rotate2:
            case PowerType.Rotate3:
            case PowerType.Rotate4:
                return Upgradables.PowerRotate;

            case PowerType.SlideColumn:
                return Upgradables.PowerSlideColumn;

            case PowerType.SlideRow:
                return Upgradables.PowerSlideRow;

            case PowerType.SlidePuzzle:
                return Upgradables.PowerSlidePuzzle;

            case PowerType.Hammer:
                return Upgradables.PowerHammer;

            default:
                return Upgradables.Unknown;
        }

    }

    public static Upgradables from (this GemType type)
    {
        switch (type)
        {
            // all M4 variants count as M4
            case GemType.PowerGemMatch4Type1:
            case GemType.PowerGemMatch4Type2:
            case GemType.PowerGemMatch4Type3:
            case GemType.PowerGemMatch4Type4:
            case GemType.PowerGemMatch4Type5:
            case GemType.PowerGemMatch4Type6:
            case GemType.PowerGemMatch4Type7:
                return Upgradables.Match4;

            case GemType.PowerGemMatch5:
            return Upgradables.Match5;

            case GemType.PowerGemMatchL:
            case GemType.PowerGemMatchT:
            case GemType.PowerGemMatchX:
            return Upgradables.MatchLTX;

            default:
            return Upgradables.Unknown;
        }
    }
}

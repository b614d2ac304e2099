/*
 * Classification and conversion helpers for GemType. String names cover only the seven plain
 * colours, key and stopwatch, and asString and fromString invert each other on them. Match-4 power
 * gems keep their colour, while match-5, L, T and X are colourless specials. fromMatch turns a
 * detected match shape into the power gem it earns, and random draws plain colours for the
 * RandomAny placeholders.
 */
using UnityEngine;

public static class GemTypeExtensions {
    /// <summary>
    /// Power gems and other unlisted types have no level name and give null.
    /// </summary>
    public static string asString(this GemType source) {
        switch (source) {
            case GemType.Type1: return "gem1";
            case GemType.Type2: return "gem2";
            case GemType.Type3: return "gem3";
            case GemType.Type4: return "gem4";
            case GemType.Type5: return "gem5";
            case GemType.Type6: return "gem6";
            case GemType.Type7: return "gem7";
            case GemType.Key: return "key";
            case GemType.StopWatch: return "stopwatch";
            default:
                return null;
        }
    }

    /// <summary>
    /// Zero-based colour index: a match-4 gem shares its plain colour's index, so
    /// PowerGemMatch4Type3 gives 2, and colourless types give -1.
    /// </summary>
    public static int asInt(this GemType source) {
        switch (source) {
            case GemType.Type1:
            case GemType.PowerGemMatch4Type1:
                return 0;
            case GemType.Type2:
            case GemType.PowerGemMatch4Type2:
                return 1;
            case GemType.Type3:
            case GemType.PowerGemMatch4Type3:
                return 2;
            case GemType.Type4:
            case GemType.PowerGemMatch4Type4:
                return 3;
            case GemType.Type5:
            case GemType.PowerGemMatch4Type5:
                return 4;
            case GemType.Type6:
            case GemType.PowerGemMatch4Type6:
                return 5;
            case GemType.Type7:
            case GemType.PowerGemMatch4Type7:
                return 6;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Only Key is protected; every other listed or unlisted type returns true.
    /// </summary>
    public static bool canBeDestroyed(this GemType source) {
        switch (source) {
            case GemType.Key:
                return false;
            case GemType.Type1:
            case GemType.Type2:
            case GemType.Type3:
            case GemType.Type4:
            case GemType.Type5:
            case GemType.Type6:
            case GemType.PowerGemMatch4Type1:
            case GemType.PowerGemMatch4Type2:
            case GemType.PowerGemMatch4Type3:
            case GemType.PowerGemMatch4Type4:
            case GemType.PowerGemMatch4Type5:
            case GemType.PowerGemMatch4Type6:
            case GemType.PowerGemMatch5:
            case GemType.PowerGemMatchL:
            case GemType.PowerGemMatchT:
            case GemType.PowerGemMatchX:
            case GemType.Type7:
            case GemType.PowerGemMatch4Type7:
            case GemType.StopWatch:
            default:
                return true;
        }
    }

    /// <summary>
    /// Strips the match-4 power so the line scans treat a match-4 gem as its plain colour; other
    /// types pass through unchanged.
    /// </summary>
    public static GemType typeIgnorePower(this GemType source) {
        switch (source) {
            case GemType.Type1:
            case GemType.PowerGemMatch4Type1:
                return GemType.Type1;
            case GemType.Type2:
            case GemType.PowerGemMatch4Type2:
                return GemType.Type2;
            case GemType.Type3:
            case GemType.PowerGemMatch4Type3:
                return GemType.Type3;
            case GemType.Type4:
            case GemType.PowerGemMatch4Type4:
                return GemType.Type4;
            case GemType.Type5:
            case GemType.PowerGemMatch4Type5:
                return GemType.Type5;
            case GemType.Type6:
            case GemType.PowerGemMatch4Type6:
                return GemType.Type6;
            case GemType.Type7:
            case GemType.PowerGemMatch4Type7:
                return GemType.Type7;
            default:
                return source;
        }
    }

    /// <summary>
    /// True only for the seven coloured match-4 variants.
    /// </summary>
    public static bool isMatch4Gem(this GemType source) {
        switch (source) {
            case GemType.PowerGemMatch4Type1:
            case GemType.PowerGemMatch4Type2:
            case GemType.PowerGemMatch4Type3:
            case GemType.PowerGemMatch4Type4:
            case GemType.PowerGemMatch4Type5:
            case GemType.PowerGemMatch4Type6:
            case GemType.PowerGemMatch4Type7:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Any string not listed gives NotSet, so names must match exactly, including case.
    /// </summary>
    public static GemType fromString(this string gemType) {

        switch (gemType) {
            case "gem1": return GemType.Type1;
            case "gem2": return GemType.Type2;
            case "gem3": return GemType.Type3;
            case "gem4": return GemType.Type4;
            case "gem5": return GemType.Type5;
            case "gem6": return GemType.Type6;
            case "gem7": return GemType.Type7;
            case "key": return GemType.Key;
            case "stopwatch": return GemType.StopWatch;
            default:
                return GemType.NotSet;
        }
    }

    /// <summary>
    /// Exactly the four colourless power gems; allowsSpecialGemSwap accepts the same set.
    /// </summary>
    public static bool canFixDeadlock(this GemType source) {
        switch (source) {
            case GemType.PowerGemMatch5:
            case GemType.PowerGemMatchL:
            case GemType.PowerGemMatchT:
            case GemType.PowerGemMatchX:
                return true;
            default:
                return false;
        }
    }

    public static GemType fromMatch(this Match match, GemType type) {
        // Match4 needs a plain colour to pick its variant and otherwise falls through to NotSet.
        // The other shapes ignore the colour, and Match3, key-and-lock and any other shape also
        // give NotSet.
        switch (match.m_Type) {
            case OLDMatchType.Match4:
                switch (type) {
                    case GemType.Type1:
                        return GemType.PowerGemMatch4Type1;
                    case GemType.Type2:
                        return GemType.PowerGemMatch4Type2;
                    case GemType.Type3:
                        return GemType.PowerGemMatch4Type3;
                    case GemType.Type4:
                        return GemType.PowerGemMatch4Type4;
                    case GemType.Type5:
                        return GemType.PowerGemMatch4Type5;
                    case GemType.Type6:
                        return GemType.PowerGemMatch4Type6;
                    case GemType.Type7:
                        return GemType.PowerGemMatch4Type7;
                }
                break;
            case OLDMatchType.Match5: return GemType.PowerGemMatch5;
            case OLDMatchType.MatchL: return GemType.PowerGemMatchL;
            case OLDMatchType.MatchT: return GemType.PowerGemMatchT;
            case OLDMatchType.MatchX: return GemType.PowerGemMatchX;
        }

        return GemType.NotSet;
    }

    public static GemType random(this GemType source) {
        // Integer Random.Range excludes the top, so the default draw is 0 to 5 for any type that
        // is not a RandomAny value.
        int val = Random.Range(0, 6); // 0 - 5
        switch (source) {
            // RandomAnyN limits the draw to the first N colours.
            case GemType.RandomAny2: val = Random.Range(0, 2); break; // 0 - 1
            case GemType.RandomAny3: val = Random.Range(0, 3); break;
            case GemType.RandomAny4: val = Random.Range(0, 4); break;
            case GemType.RandomAny5: val = Random.Range(0, 5); break;
            case GemType.RandomAny6: val = Random.Range(0, 6); break; // 0 - 5
            default: break;
        }

        // Builds the level name from the index: a draw of 2 gives gem3 and so Type3. No branch
        // reaches gem7.
        return GemTypeExtensions.fromString("gem" + (val + 1));
    }

    public static bool allowsSpecialGemSwap(this GemType source) {
        switch (source) {
            case GemType.PowerGemMatch5:
            case GemType.PowerGemMatchL:
            case GemType.PowerGemMatchT:
            case GemType.PowerGemMatchX:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// All eleven power types, including every match-4 variant.
    /// </summary>
    public static bool isSpecialGem(this GemType source) {
        switch (source) {
            case GemType.PowerGemMatch4Type1:
            case GemType.PowerGemMatch4Type2:
            case GemType.PowerGemMatch4Type3:
            case GemType.PowerGemMatch4Type4:
            case GemType.PowerGemMatch4Type5:
            case GemType.PowerGemMatch4Type6:
            case GemType.PowerGemMatch5:
            case GemType.PowerGemMatchL:
            case GemType.PowerGemMatchT:
            case GemType.PowerGemMatchX:
            case GemType.PowerGemMatch4Type7:
                return true;
            default:
                return false;
        }
    }

}

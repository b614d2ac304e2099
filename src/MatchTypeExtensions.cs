/*
 * Finds matches on a board and shapes them into Match objects. scanForAllMatchTypes walks every
 * OLDMatchType value and hands each scan the shared result list. The line scans append horizontal
 * and vertical runs, the L/T pass merges crossing Match3 runs inside that list, and the X and
 * key-and-lock scans add their own shapes. Unless ignoreAnimationState is set, every scan skips
 * gems whose animation is still pending. Each Match carries its gems, a shape type and bounding
 * rows and columns.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class MatchTypeExtensions {
    public static List<Match> scanForAllMatchTypes(Board board, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        // Enum order matters: the L/T pass only sees runs that an earlier line scan in this loop
        // has already added.
        foreach (OLDMatchType matchType in Enum.GetValues(typeof(OLDMatchType))) {
            // The L/T pass rewrites and removes entries in matches itself and returns an empty
            // list, so its result shows up only as those in-place changes.
            matches.AddRange(scanForMatchType(matchType, board, matches, ignoreAnimationState));
        }

        return matches;
    }

    /// <summary>
    /// Scans a single type with a fresh list, so it never sees earlier results; Match3, Match4 and
    /// Match5 all run the full line scan and return runs of every length.
    /// </summary>
    public static List<Match> scanForMatchType(this OLDMatchType matchType, Board board, bool ignoreAnimationState) {
        switch (matchType) {
            case OLDMatchType.Match3:
            case OLDMatchType.Match4:
            case OLDMatchType.Match5:
                {
                    return scanForMatch345(board, new List<Match>(), ignoreAnimationState);
                }
            case OLDMatchType.MatchL:
            case OLDMatchType.MatchT:
                {
                    return scanForMatchLT(board, new List<Match>(), ignoreAnimationState);
                }
            case OLDMatchType.MatchX:
                {
                    return scanForMatchX(board, new List<Match>(), ignoreAnimationState);
                }
            case OLDMatchType.MatchKeyAndLock:
                {
                    return scanForMatchKeyAndLock(board, new List<Match>(), ignoreAnimationState);
                }
            default:
                return new List<Match>();
        }
    }

    public static List<Match> scanForMatchType(this OLDMatchType matchType, Board board, List<Match> previousMatches, bool ignoreAnimationState) {
        switch (matchType) {
            // Match3 and Match4 return nothing here so the combined scan does not add the same
            // runs three times; Match5 alone runs the line scan.
            case OLDMatchType.Match3:
            case OLDMatchType.Match4:
                break;
            case OLDMatchType.Match5:
                {
                    return scanForMatch345(board, previousMatches, ignoreAnimationState);
                }
            case OLDMatchType.MatchL:
            case OLDMatchType.MatchT:
                {
                    return scanForMatchLT(board, previousMatches, ignoreAnimationState);
                }
            case OLDMatchType.MatchX:
                {
                    return scanForMatchX(board, previousMatches, ignoreAnimationState);
                }
            case OLDMatchType.MatchKeyAndLock:
                {
                    return scanForMatchKeyAndLock(board, previousMatches, ignoreAnimationState);
                }
        }
        return new List<Match>();
    }

    private static List<Match> scanForMatch345(Board board, List<Match> previousMatches, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        // Horizontal runs come first, then vertical ones; a gem at a crossing appears in one run
        // of each.
        matches.AddRange(findHorizontalMatches(board, ignoreAnimationState));
        matches.AddRange(findVerticalMatches(board, ignoreAnimationState));

        return matches;
    }

    private static List<Match> scanForMatchLT(Board board, List<Match> previousMatches, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        // Pairs each Match3 run with every later Match3 run in the list.
        for (int i = 0; i < previousMatches.Count - 1; ++i) {
            Match candidate1 = previousMatches[i];
            if (candidate1.m_Type != OLDMatchType.Match3)
                continue;
            // Check for intersection of two matches
            for (int j = i + 1; j < previousMatches.Count; ++j) {
                Match candidate2 = previousMatches[j];
                if (candidate2.m_Type != OLDMatchType.Match3)
                    continue;
                int intersectR;
                int intersectC;
                // getIntersection reports whether the two runs share a cell and writes that cell
                // to intersectR and intersectC.
                bool hasIntersected = candidate1.getIntersection(candidate2, out intersectR, out intersectC);
                // A T has the crossing at the centre of either run. Row 4 columns 2-4 (centre 4,3)
                // crossing column 3 rows 4-6 at (4,3) is a T. Crossing column 2 rows 4-6 at (4,2)
                // misses both centres, (4,3) and (5,2), so it is an L.
                if (hasIntersected) {
                    // Check for T
                    int candidate1Center1 = (candidate1.m_MinR + candidate1.m_MaxR) / 2;
                    int candidate1Center2 = (candidate1.m_MinC + candidate1.m_MaxC) / 2;
                    int candidate2Center1 = (candidate2.m_MinR + candidate2.m_MaxR) / 2;
                    int candidate2Center2 = (candidate2.m_MinC + candidate2.m_MaxC) / 2;
                    if ((candidate1Center1 == intersectR && candidate1Center2 == intersectC) ||
                       (candidate2Center1 == intersectR && candidate2Center2 == intersectC)) {
                        candidate1.m_Type = OLDMatchType.MatchT;
                    } else {
                        candidate1.m_Type = OLDMatchType.MatchL;
                    }
                    // candidate2's gems join candidate1 without duplicating the shared cell, and
                    // the bounds grow to cover both runs.
                    foreach (Gem gem in candidate2.gems) {
                        if (!candidate1.gems.Contains(gem))
                            candidate1.gems.Add(gem);
                    }

                    candidate1.m_MinR = Mathf.Min(candidate1.m_MinR, candidate2.m_MinR);
                    candidate1.m_MaxR = Mathf.Max(candidate1.m_MaxR, candidate2.m_MaxR);
                    candidate1.m_MinC = Mathf.Min(candidate1.m_MinC, candidate2.m_MinC);
                    candidate1.m_MaxC = Mathf.Max(candidate1.m_MaxC, candidate2.m_MaxC);

                    // candidate2 leaves the shared list, so the combined shape is reported once,
                    // through candidate1.
                    previousMatches.Remove(candidate2);
                }
            }
        }

        return matches;
    }

    private static List<Match> scanForMatchX(Board board, List<Match> previousMatches, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        // Get 5 relevant gems
        bool checkGemLocked = MapScreen.Instance == null || ! MapScreen.Instance.isShop;
        // The X shape is skipped while its power gem is locked, except when a MapScreen exists and
        // is in shop mode.
        if (SpecialGemUnlockingSystem.isLocked(GemType.PowerGemMatchX) && checkGemLocked) return matches;
        Gem[] gems = new Gem[5];

        // Centres stay one cell inside every edge, so all four diagonal neighbours are on the
        // board; a board smaller than 3 by 3 yields nothing.
        for (int r = 1; r < board.height - 1; ++r) {
            for (int c = 1; c < board.width - 1; ++c) {
                gems[0] = board.getGem(r - 1, c - 1); // topLeft
                gems[1] = board.getGem(r - 1, c + 1); // topRight
                gems[2] = board.getGem(r, c); // middle
                gems[3] = board.getGem(r + 1, c - 1); // bottomLeft
                gems[4] = board.getGem(r + 1, c + 1); // bottomRight

                // Compare
                if (gems[0] == null || !gems[0].isMatchable(ignoreAnimationState)) {
                    continue;
                }
                GemType targetType = gems[0].type;
                bool isMismatch = false;
                // All five gems must be matchable and of exactly the same type; unlike the line
                // scans, a match-4 gem does not count as its plain colour here.
                for (int i = 1; i < 5; ++i) {
                    // Compare to first gem type
                    if (gems[i] == null || !gems[i].isMatchable(ignoreAnimationState) || gems[i].type != targetType) {
                        isMismatch = true;
                        break;
                    }
                }
                if (!isMismatch) {
                    Match newMatch = new Match();
                    foreach (Gem gem in gems) {
                        newMatch.gems.Add(gem);
                    }
                    newMatch.m_Type = OLDMatchType.MatchX;
                    // The bounds are the 3 by 3 square around the centre.
                    newMatch.m_MinR = r - 1;
                    newMatch.m_MaxR = r + 1;
                    newMatch.m_MinC = c - 1;
                    newMatch.m_MaxC = c + 1;

                    matches.Add(newMatch);
                }
            }
        }
        return matches;
    }

    private static List<Match> scanForMatchKeyAndLock(Board board, List<Match> previousMatches, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        // fill records the first keyed lock here, and -1 means no lock has been recorded.
        if (Tile.keyedLockCol == -1) // Not yet set.
            return matches;

        // the gem tile offset from lock tile
        int[,] offset = {{-1, 0},
                         {-1, 1},
                         { 2, 0},
                         { 2, 1},
                         { 0,-1},
                         { 0, 2},
                         { 1,-1},
                         { 1, 2}};

        // The offsets pick the eight cells that touch the edges of the 2 by 2 block whose top-left
        // is the lock, corners excluded. For a lock at (3,3) they are (2,3), (2,4), (5,3), (5,4),
        // (3,2), (3,5), (4,2) and (4,5).
        for (int i = 0; i < 8; ++i) {
            int row = Tile.keyedLockRow + offset[i, 0];
            int col = Tile.keyedLockCol + offset[i, 1];

            if (row < 0 || col < 0 || row >= board.height || col >= board.width) {
                continue;
            }

            Gem gem = board.getGem(row, col);

            // Keys always fail isMatchable, so this scan tests the type and the pending animation
            // directly instead.
            if (gem == null || gem.type != GemType.Key || (!ignoreAnimationState && GameController.instance.isAnimationPending(new BoardPosition(row, col))) ) {
                continue;
            }

            // Each key found beside the block is its own match, bounded by the 3 by 3 square
            // around the key.
            Match newMatch = new Match();
            newMatch.m_Type = OLDMatchType.MatchKeyAndLock;
            newMatch.m_MinR = row - 1;
            newMatch.m_MaxR = row + 1;
            newMatch.m_MinC = col - 1;
            newMatch.m_MaxC = col + 1;
            newMatch.gems.Add(gem);
            matches.Add(newMatch);
        }

        return matches;
    }

    private static List<Match> findHorizontalMatches(Board board, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        for (int r = 0; r < board.height; ++r) {

            // sameCount is the length of the run of matchable, same-colour gems ending at lastGem;
            // a missing or unmatchable first gem starts it at 0.
            int sameCount = 1;
            Gem lastGem = board.getGem(r, 0);
            if (lastGem == null || !lastGem.isMatchable(ignoreAnimationState))
                sameCount = 0;

            for (int c = 1; c < board.width; ++c) {
                Gem currentGem = board.getGem(r, c);

                // Colours compare through typeIgnorePower, so a match-4 gem extends a run of its
                // plain colour.
                if (currentGem != null && currentGem.isMatchable(ignoreAnimationState) && lastGem != null && lastGem.isMatchable(ignoreAnimationState) && currentGem.type.typeIgnorePower() == lastGem.type.typeIgnorePower()) {
                    // Match found
                    ++sameCount;
                } else {
                    // Check if previous match is valid
                    if (sameCount >= 3) {
                        Match newMatch = new Match();
                        // The run ended just before column c, so it covers columns c-sameCount to
                        // c-1.
                        for (int i = c - sameCount; i < c; ++i) {
                            newMatch.gems.Add(board.getGem(r, i));
                        }
                        // Length 3 gives Match3, 4 gives Match4, and 5 or more gives Match5.
                        if (sameCount == 3) {
                            newMatch.m_Type = OLDMatchType.Match3;
                        } else if (sameCount == 4) {
                            newMatch.m_Type = OLDMatchType.Match4;
                        } else {
                            newMatch.m_Type = OLDMatchType.Match5;
                        }
                        newMatch.m_MinR = r;
                        newMatch.m_MaxR = r;
                        newMatch.m_MinC = c - sameCount;
                        newMatch.m_MaxC = c - 1;
                        matches.Add(newMatch);
                    }

                    // Update new count
                    if (currentGem == null || !currentGem.isMatchable(ignoreAnimationState))
                        sameCount = 0;
                    else
                        sameCount = 1;
                }
                // After a break, the count restarts at 0 for a missing or unmatchable gem and at 1
                // otherwise, and this gem becomes the comparison point for the next column.
                lastGem = currentGem;
            }

            // A run that reaches the last column is never closed inside the loop, so it is flushed
            // here. With width 7 and colours A A A B B B B, column 3 closes a Match3 over columns
            // 0-2 and this flush adds a Match4 over columns 3-6.
            if (sameCount >= 3) {
                Match newMatch = new Match();
                for (int i = board.width - sameCount; i < board.width; ++i) {
                    newMatch.gems.Add(board.getGem(r, i));
                }
                if (sameCount == 3) {
                    newMatch.m_Type = OLDMatchType.Match3;
                } else if (sameCount == 4) {
                    newMatch.m_Type = OLDMatchType.Match4;
                } else {
                    newMatch.m_Type = OLDMatchType.Match5;
                }
                newMatch.m_MinR = r;
                newMatch.m_MaxR = r;
                newMatch.m_MinC = board.width - sameCount;
                newMatch.m_MaxC = board.width - 1;
                matches.Add(newMatch);
            }
        }

        return matches;
    }

    private static List<Match> findVerticalMatches(Board board, bool ignoreAnimationState) {
        List<Match> matches = new List<Match>();

        // Uses the same run-length scan as findHorizontalMatches, walking each column from row 0
        // downward; each run records rows r-sameCount to r-1 in a single column.
        for (int c = 0; c < board.width; ++c) {

            int sameCount = 1;
            Gem lastGem = board.getGem(0, c);
            if (lastGem == null || !lastGem.isMatchable(ignoreAnimationState))
                sameCount = 0;

            for (int r = 1; r < board.height; ++r) {
                Gem currentGem = board.getGem(r, c);

                if (currentGem != null && currentGem.isMatchable(ignoreAnimationState) && lastGem != null && lastGem.isMatchable(ignoreAnimationState) && currentGem.type.typeIgnorePower() == lastGem.type.typeIgnorePower()) {
                    // Match found
                    ++sameCount;
                } else {
                    // Check if previous match is valid
                    if (sameCount >= 3) {
                        Match newMatch = new Match();
                        for (int i = r - sameCount; i < r; ++i) {
                            newMatch.gems.Add(board.getGem(i, c));
                        }
                        if (sameCount == 3) {
                            newMatch.m_Type = OLDMatchType.Match3;
                        } else if (sameCount == 4) {
                            newMatch.m_Type = OLDMatchType.Match4;
                        } else {
                            newMatch.m_Type = OLDMatchType.Match5;
                        }
                        newMatch.m_MinR = r - sameCount;
                        newMatch.m_MaxR = r - 1;
                        newMatch.m_MinC = c;
                        newMatch.m_MaxC = c;
                        matches.Add(newMatch);
                    }

                    // Update new count
                    if (currentGem == null || !currentGem.isMatchable(ignoreAnimationState))
                        sameCount = 0;
                    else
                        sameCount = 1;
                }
                lastGem = currentGem;
            }

            // Flushes a run that reaches the bottom row, covering rows height-sameCount to
            // height-1.
            if (sameCount >= 3) {
                Match newMatch = new Match();
                for (int i = board.height - sameCount; i < board.height; ++i) {
                    newMatch.gems.Add(board.getGem(i, c));
                }
                if (sameCount == 3) {
                    newMatch.m_Type = OLDMatchType.Match3;
                } else if (sameCount == 4) {
                    newMatch.m_Type = OLDMatchType.Match4;
                } else {
                    newMatch.m_Type = OLDMatchType.Match5;
                }
                newMatch.m_MinR = board.height - sameCount;
                newMatch.m_MaxR = board.height - 1;
                newMatch.m_MinC = c;
                newMatch.m_MaxC = c;
                matches.Add(newMatch);
            }
        }

        return matches;
    }
}

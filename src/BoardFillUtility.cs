/*
 * Loads a level into a board. Each space's tile state and gem type come from the level's flat
 * arrays. Spaces with empty tiles or keyed locks then lose their gem, and the first keyed lock's
 * cell is stored in static Tile fields for the key-and-lock scan. Cells the level leaves blank get
 * a random type chosen to avoid an instant match.
 */
using UnityEngine;

public class BoardFillUtility {

    public static void fill(Board board, Level level) {
        bool first_lock = false;

        for (int row = 0; row < board.height; ++row) {
            for (int col = 0; col < board.width; ++col) {
                BoardSpace space = board.getBoardSpace(row, col);

                // Level arrays are row-major: with width 8, row 2 column 3 reads index 3 + 2*8 =
                // 19.
                space.tile.setState( level.tiles[col + row * board.width] );

                space.gem.type = findAppropriateGemType(board, level, row, col);

                if (space.tile.state == TileState.Empty) {
                    space.gem = null;
                } else if (space.tile.state.isKeyedLock()) {
                    space.gem = null;

                    // Only the first keyed lock in row-major order is recorded; later locks still
                    // lose their gem.
                    if (!first_lock) {
                        // Mark where this lock is for future isMatch checking of key
                        Tile.keyedLockRow = row;
                        Tile.keyedLockCol = col;
                        first_lock = true;
                    }
                }
            }
        }
    }

    public static GemType findAppropriateGemType(Board board, Level level, int r, int c) {
        string level_gem = string.Empty;
        if (c + r * board.width >= 0 && c + r * board.width < board.width * board.height) {
            level_gem = level.gems[c + r * board.width];
        }
        if (level_gem.Length > 0) {
            return GemTypeExtensions.fromString(level_gem);
        }

        // The level doesn't specify a gem for this location.

        GemType candidate = board.possibleGemTypes.RandomElement<GemType>();

        // Up to ten random draws are made; if every draw would match, the last one is kept anyway.
        for (int tries = 0; tries < 10; ++tries) {
            candidate = board.possibleGemTypes.RandomElement<GemType>();
            if ( ! board.wouldMatchAt(candidate, r, c) ) {
                break;
            }
        }

        return candidate;
    }
}

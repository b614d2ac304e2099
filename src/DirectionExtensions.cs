/*
 * Helpers for the four-way Direction enum and for Gem.Action: random picks, unit vectors,
 * opposites and quarter turns, and classifying a vector or a row/column step into its dominant
 * direction. Unlisted enum values fall to the default branch of each switch.
 */
using UnityEngine;

public static class DirectionExtensions {
    public static Direction RandomDir() {
        // Integer Random.Range excludes the upper bound, so this yields 0 to 3, one value per
        // direction.
        switch (Random.Range(0, 4)) {
            case 0:
            default:
                return Direction.Up;
            case 1:
                return Direction.Right;
            case 2:
                return Direction.Down;
            case 3:
                return Direction.Left;
        }
    }

    public static Vector2 UnitVector(this Direction dir) {
        switch (dir) {
            case Direction.Left:
            default:
                return -Vector2.right;
            case Direction.Right:
                return Vector2.right;
            case Direction.Up:
                // Up maps to negative y and Down to positive y in this vector.
                return -Vector2.up;
            case Direction.Down:
                return Vector2.up;
        }
    }

    public static Direction Opposite(this Direction dir) {
        switch (dir) {
            case Direction.Left:
            default:
                return Direction.Right;
            case Direction.Right:
                return Direction.Left;
            case Direction.Up:
                return Direction.Down;
            case Direction.Down:
                return Direction.Up;
        }
    }

    /// <summary>
    /// Turns clockwise: Left to Up to Right to Down and back to Left.
    /// </summary>
    public static Direction Rotate90(this Direction dir) {
        switch (dir) {
            case Direction.Left:
            default:
                return Direction.Up;
            case Direction.Right:
                return Direction.Down;
            case Direction.Up:
                return Direction.Right;
            case Direction.Down:
                return Direction.Left;
        }
    }

    public static Direction Classify(this Vector2 vec) {
        // Ties such as (3,-3) take the vertical branch and report Down; the zero vector reports
        // Up.
        if (Mathf.Abs(vec.x) > Mathf.Abs(vec.y)) {
            if (vec.x < 0)
                return Direction.Left;
            return Direction.Right;
        } else {
            if (vec.y < 0)
                return Direction.Down;
            return Direction.Up;
        }
    }

    public static Direction Classify(int from_row, int from_column, int to_row, int to_column) {
        // Row numbers grow downward, so the row difference is negated: from (5,2) to (3,2) gives
        // (0,2), which classifies as Up.
        Vector2 vec = new Vector2((to_column - from_column), (from_row - to_row));
        return Classify(vec);
    }

    public static Direction Classify(BoardPosition from, BoardPosition to) {
        return Classify(from.row, from.column, to.row, to.column);
    }

    public static Direction Classify(GemType type) {
        // Ignores its argument and returns Down for every gem type.
        return Direction.Down;
    }

    public static bool Vertical(this Direction dir) {
        switch (dir) {
            case Direction.Left:
            case Direction.Right:
            default:
                return false;
            case Direction.Up:
            case Direction.Down:
                return true;
        }
    }
}


public static class ActionExtensions {
    /// <summary>
    /// Only these four source actions let a matched gem fire its own special action; Cross, Bomb
    /// and any other value do not.
    /// </summary>
    public static bool allowsSpecialGemTriggering(this Gem.Action source) {
        switch (source) {
            case Gem.Action.Normal:
            case Gem.Action.Exploding3x3:
            case Gem.Action.RowOrColumn:
            case Gem.Action.Snake:
                return true;
            default:
                return false;
        }
    }

}

/*
 * Four directions numbered by position; Left is 0, the default value.
 */
using UnityEngine;

public enum Direction{
    Left,
    Right,
    Up,
    Down
}

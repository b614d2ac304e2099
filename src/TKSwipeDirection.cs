using System;

[Flags]
public enum TKSwipeDirection
{
    Left = 0x1,
    Right = 0x2,
    Up = 0x4,
    Down = 0x10,
    Horizontal = 0x3, // Left | Right,
    /// <summary>
    /// Must equal Up | Down: 0x4 | 0x10 = 0x14.
    /// </summary>
    Vertical = 0x14, //	Up | Down,
    All = 0x17 //	Left | Right | Up | Down
}

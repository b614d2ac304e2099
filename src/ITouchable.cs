using UnityEngine;

/// <summary>
/// Something that takes a touch: begin (true when it accepts the touch), moves, and the end.
/// </summary>
public interface ITouchable
{
    bool onTouchBegin(Vector2 pos);
    void onTouchMove(Vector2 pos);
    void onTouchEnd();
}

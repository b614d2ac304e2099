/*
 * Adapter that forwards Begin, Move and End to an ITouchable component on the same GameObject,
 * found on first use and cached. With no such component, Begin returns false so the dispatcher
 * moves on, and Move and End do nothing.
 */
using UnityEngine;

public class Match3Touchable : MonoBehaviour
{
    private ITouchable _Touchable;

    private ITouchable Touchable
    {
        get
        {
            // A null result is not cached, so the component scan repeats on each access until an
            // ITouchable is found.
            if (_Touchable == null)
            {
                Component[] cs = gameObject.GetComponents<Component>();

                foreach (Component c in cs)
                {
                    if (c is ITouchable)
                    {
                        // The loop only proves one exists; GetComponent then returns the first
                        // ITouchable on the object.
                        _Touchable = GetComponent(typeof(ITouchable)) as ITouchable;
                        break;
                    }
                }
            }

            return _Touchable;
        }

    }

    public bool Begin(Vector3 mousePos)
    {
        if (Touchable != null)
            return Touchable.onTouchBegin(mousePos);
        return false;
    }

    public void Move(Vector3 mousePos)
    {
        if (Touchable != null)
            Touchable.onTouchMove(mousePos);
    }

    public void End()
    {
        if (Touchable != null)
            Touchable.onTouchEnd();
    }
}

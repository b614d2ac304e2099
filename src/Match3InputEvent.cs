/*
 * Touch target that invokes a serialized UnityEvent when a touch begins. It refuses the touch
 * while the main game's tutorial is waiting for a button press or while this component is
 * disabled; move and end do nothing.
 */
using UnityEngine;

using UnityEngine.Events;
public class Match3InputEvent : MonoBehaviour, ITouchable
{
    [SerializeField] UnityEvent m_OnClick = new UnityEvent();

    public bool onTouchBegin(Vector2 pos)
    {
        // Requires MainGameScreen.Instance to exist whenever a touch reaches this object.
        if (MainGameScreen.Instance.tutorialToPlay != null && MainGameScreen.Instance.tutorialToPlay.awaitingButtonPress())
        {
            return false;
        }
        if (enabled )
        {
            if (m_OnClick != null)
            {
                m_OnClick.Invoke();
            }
            // Returning true claims the touch even when no listener is set.
            return true;
        }
        return false;
    }


    public void onTouchMove(Vector2 pos)
    {
    }

    public void onTouchEnd()
    {
    }
}

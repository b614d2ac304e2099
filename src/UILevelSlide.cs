/*
 * Lets a panel be dragged horizontally by touch, then eases it to a resting x within a clamped
 * range.
 */
using UnityEngine;

public class UILevelSlide : MonoBehaviour, ITouchable {
    Vector2 m_StartTouch;
    Vector2 m_StartPosition;
    public float m_TouchScale = 2;
    public float m_DistanceToMove = 80;
    public float m_MaxRatioErrorToSwap = 0.8f;

    public bool onTouchBegin(Vector2 pos)
    {
        // Stops any ease still running from a previous release, so the drag starts from the
        // panel's current spot.
        LeanTween.cancel(gameObject);
        m_StartTouch = pos;
        m_StartPosition = transform.localPosition;
        return true;
    }

    public void onTouchMove(Vector2 pos)
    {
        var vec = pos - m_StartTouch;
        vec = transformToWorldspace(vec);
        var position = (Vector3)m_StartPosition;
        position.x += vec.x * m_TouchScale;
        transform.localPosition = position;
    }

    /// <summary>
    /// Converts a screen-pixel delta into a world delta at the object's depth by projecting its
    /// position to the screen, adding the delta and projecting back.
    /// </summary>
    Vector2 transformToWorldspace(Vector2 vec)
    {
        var viewSpace = Camera.main.WorldToScreenPoint(transform.position);
        var worldSpace = Camera.main.ScreenToWorldPoint(viewSpace + (Vector3)vec);
        return worldSpace - transform.position;
    }

    /// <summary>
    /// Carries on a third of the drag distance past the release point and clamps the world x
    /// between 0 and minus two thirds of the collider width. It then eases there over one second.
    /// </summary>
    public void onTouchEnd()
    {
        var offset = transform.localPosition.x - m_StartPosition.x;
        var end = transform.position.x+offset/3f;
        if (end > 0)
            end = 0;
        if (end < -GetComponent<Collider2D>().bounds.size.x/3*2)
            end = -GetComponent<Collider2D>().bounds.size.x/3*2;
        LeanTween.moveX(gameObject, end, 1).setEase(LeanTweenType.easeOutQuart);
        offset = 0;
    }
}

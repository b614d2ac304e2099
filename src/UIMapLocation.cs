/*
 * Map location marker that switches between its Locked and Unlocked children and keeps an endless
 * pulse on the location marker while unlocked. It also places each state's banner text in a
 * quadrant chosen by direction. SetLocked creates the pulse once, then pauses or resumes it, while
 * OnClick cancels it when clicked while unlocked.
 */
using System;
using UnityEngine;

public class UIMapLocation : MonoBehaviour
{
    public GameObject m_LocationMarker;
    LTDescr m_LocationTween = null;
    public GameObject m_LockedMarker;
    bool m_IsLocked = false;

    public float m_LockedBannerXOffset = 220f;
    public float m_LockedBannerYOffset = 121f;
    public float m_UnlockedBannerXOffset = 360f;
    public float m_UnlockedBannerYOffset = 138f;

    void Destroy()
    {
        DestroyLocationMarkerAnimation();
    }

    void DestroyLocationMarkerAnimation()
    {
        if(m_LocationTween != null)
        {
            m_LocationTween.cancel();
            m_LocationTween = null;
        }
    }

    /// <summary>
    /// Pulses the locked marker when locked, otherwise the location marker, to 1.2 and back twice
    /// at 0.25 s each way, then calls onComplete. After an unlocked click, only a later
    /// SetLocked(false) rebuilds the idle pulse.
    /// </summary>
    public void OnClick(object onCompleteParam, Action<object> onComplete)
    {
        float duration = 0.25f;
        var go = this.m_LockedMarker;
        if (!m_IsLocked)
        {
            go = this.m_LocationMarker;
            DestroyLocationMarkerAnimation();
        }
        LeanTween.scale(go, new Vector3(1.2f, 1.2f, 1.2f), duration).setRepeat(2).setLoopPingPong().setOnCompleteParam(onCompleteParam).setOnComplete(onComplete);
    }

    public void SetFinished(bool isFinished)
    {
        var go = gameObject.FindChildByName("finished");
        if (go != null)
        {
            go.SetActive(isFinished);
        }
    }

    public void SetLocked(bool isLocked)
    {
        var go = gameObject.FindChildByName("Unlocked");
        var goL = gameObject.FindChildByName("Locked");

        go.SetActive(!isLocked);
        goL.SetActive(isLocked);
        if (!isLocked)
        {
            if (m_LocationTween == null)
            {
                if (m_LocationMarker != null)
                {
                    // A loop count of -1 keeps the 1.1 pulse running until it is paused or
                    // cancelled.
                    m_LocationTween = LeanTween.scale(this.m_LocationMarker, new Vector3(1.1f, 1.1f, 1.1f), 0.5f).setLoopPingPong().setLoopCount(-1);
                }
            }
            else
            {
                if (m_LocationTween != null)
                {
                    m_LocationTween.resume();
                }
            }
        }
        else
        {
            if (m_LocationTween != null)
            {
                m_LocationTween.pause();
            }
        }
        m_IsLocked = isLocked;
    }

    /// <summary>
    /// Reads activeInHierarchy on the Locked child, so this also reports false while the whole
    /// location object is inactive.
    /// </summary>
    public bool GetLocked()
    {
        var goL = gameObject.FindChildByName("Locked");
        return goL.activeInHierarchy;
    }

    public void SetLockedBannerLocation(Direction dir)
    {
        var go = gameObject.FindChildByName("Locked");
        SetBannerLocation(go, dir, m_LockedBannerXOffset, m_LockedBannerYOffset);
    }

    public void SetUnlockedBannerLocation(Direction dir)
    {
        var go = gameObject.FindChildByName("Unlocked");
        SetBannerLocation(go, dir, m_UnlockedBannerXOffset, m_UnlockedBannerYOffset);
    }

    /// <summary>
    /// Up puts the banner at (-x, +y), Right at (+x, +y), Down at (-x, -y) and Left at (+x, -y),
    /// using the given offsets. Any other direction keeps the current position, and z is never
    /// changed.
    /// </summary>
    void SetBannerLocation(GameObject obj, Direction dir, float bannerXOffset, float bannerYOffset)
    {
        var banner = obj.FindChildByName("BannerText");
        var bannerPos = banner.transform.localPosition;
        switch (dir)
        {
            case Direction.Up:
                bannerPos.x = -bannerXOffset;
                bannerPos.y = bannerYOffset;
                break;
            case Direction.Right:
                bannerPos.x = bannerXOffset;
                bannerPos.y = bannerYOffset;
                break;
            case Direction.Down:
                bannerPos.x = -bannerXOffset;
                bannerPos.y = -bannerYOffset;
                break;
            case Direction.Left:
                bannerPos.x = bannerXOffset;
                bannerPos.y = -bannerYOffset;
                break;
        }
        banner.transform.localPosition = bannerPos;
    }
}

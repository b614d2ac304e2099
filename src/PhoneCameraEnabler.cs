/*
 * Once on wake, enables either the phone camera or the tablet camera and disables the other, based
 * on the screen's height in inches.
 */
using UnityEngine;

public class PhoneCameraEnabler : MonoBehaviour
{
  public Camera m_TabletCamera;
  public Camera m_PhoneCamera;
  public bool m_ForcePhone;
  public float m_HeightInInches = 3.0f;

  void Awake()
  {
    if (IsPhone())
    {
      m_TabletCamera.enabled = false;
      m_PhoneCamera.enabled = true;
    }
    else
    {
      m_PhoneCamera.enabled = false;
      m_TabletCamera.enabled = true;
    }
  }

  public bool IsPhone()
  {
    if (m_ForcePhone)
      return true;

    // A dpi of zero or less means it is unknown, so the device counts as a tablet.
    if (Screen.dpi <= float.Epsilon)
      return false;

    // Example: 1920 pixels at 480 dpi gives 4 inches, which is above the 3-inch default, so the
    // device is not a phone.
    float inches = Screen.currentResolution.height / Screen.dpi;

    if (inches > 0.1f && inches <= m_HeightInInches)
      return true;

    return false;
  }
}

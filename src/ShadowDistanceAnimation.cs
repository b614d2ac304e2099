/*
 * Writes m_ShadowDistance to the global quality shadow distance at start, and again whenever it
 * changes by more than 0.01, so animating the field animates shadows.
 */
using UnityEngine;

public class ShadowDistanceAnimation : MonoBehaviour
{

  public float m_ShadowDistance = 8000.0f;

  private float m_LastShadowDistance;

  void Start()
  {
    QualitySettings.shadowDistance = m_ShadowDistance;
    m_LastShadowDistance = m_ShadowDistance;
  }

  void Update()
  {
    if (Mathf.Abs(m_ShadowDistance - m_LastShadowDistance) > 0.01f)
    {
      QualitySettings.shadowDistance = m_ShadowDistance;
      m_LastShadowDistance = m_ShadowDistance;
    }
  }
}

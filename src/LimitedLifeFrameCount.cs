/*
 * Deactivates its game object after m_TargetFrameCount updates, and the count restarts on each
 * enable.
 */
using UnityEngine;

public class LimitedLifeFrameCount : MonoBehaviour
{
  int m_FrameCount;
  public int m_TargetFrameCount = 10;

  void OnEnable()
  {
    m_FrameCount = 0;
  }

  void Update()
  {

    ++m_FrameCount;

    if (m_FrameCount >= m_TargetFrameCount)
      gameObject.SetActive(false);
  }
}

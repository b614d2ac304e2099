using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a RawImage's UV rect at m_UVRect, which ResizableSelector sizes to the selector so the
/// glow texture tiles instead of stretching.
/// </summary>
public class UVRectAnimate : MonoBehaviour
{
  public Rect m_UVRect = new Rect(0, 0, 1, 1);

  void Update()
  {
    RawImage image = GetComponent<RawImage>();
    if (image != null)
      image.uvRect = m_UVRect;
  }
}

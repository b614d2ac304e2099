/*
 * Sizes a canvas to a selector of x by y units and slides four glow strips back and forth along
 * its edges. SetScale sets the canvas size, shows glows by which dimension is larger, and
 * stretches the UV animations. Update reads the stored size to slow the sweep for larger
 * selectors.
 */
using UnityEngine;

public class ResizableSelector : MonoBehaviour
{
  private const float SIZE = 177.7778f;

  public Canvas m_Canvas;

  public RectTransform m_LeftGlow;
  public RectTransform m_RightGlow;
  public RectTransform m_TopGlow;
  public RectTransform m_BottomGlow;
  private RectTransform canvasRectTransform;

  public UVRectAnimate[] m_HorzUVAnims = new UVRectAnimate[0];
  public UVRectAnimate[] m_VertUVAnims = new UVRectAnimate[0];

  public float m_BaseGlowRange = 0.16f;
  public float m_GlowSpeed = 4f;

  private float width = SIZE * 4;
  private float height = SIZE * 4;

  void Awake()
  {
    canvasRectTransform = m_Canvas.GetComponent<RectTransform>();
  }

  public void SetScale(float x, float y)
  {
    // One unit is twice SIZE, so SetScale(4, 5) gives a 1422.2 by 1777.8 canvas, and the default
    // size matches a scale of 2.
    width = SIZE * (x * 2);
    height = SIZE * (y * 2);

    canvasRectTransform.sizeDelta = new Vector2(width, height);

    // Left and right glows show when the selector is taller, top and bottom glows when it is
    // wider, and all four show when it is square.
    var isVert = x >= y;
    var isHorz = y >= x;

    m_LeftGlow.gameObject.SetActive(isHorz);
    m_RightGlow.gameObject.SetActive(isHorz);
    m_TopGlow.gameObject.SetActive(isVert);
    m_BottomGlow.gameObject.SetActive(isVert);

    foreach (var anim in m_HorzUVAnims)
    {
      anim.m_UVRect.width = x / 2.0f;
    }

    foreach (var anim in m_VertUVAnims)
    {
      anim.m_UVRect.height = y / 2.0f;
    }
  }

  [ContextMenu("Test")]
  void Test()
  {
    SetScale(4, 5);
  }

  void Update()
  {
    // se is 1 at the default size and grows with the larger side. For example, SetScale(4, 5)
    // gives 2.5, so one sweep takes m_GlowSpeed times 2.5, which is 10 seconds.
    float se = Mathf.Max(width, height) / (SIZE * 4);
    var lerp = Time.time / m_GlowSpeed / se;

    // Folding time into a 0 to 1 to 0 triangle wave and then easing it gives an offset that sweeps
    // from minus to plus m_BaseGlowRange and back.
    lerp %= 1f;
    lerp *= 2f;

    if (lerp > 1f)
      lerp = 2f - lerp;

    lerp = Easing.Cubic.easeInOut(lerp);
    float offset = -m_BaseGlowRange + lerp * (m_BaseGlowRange * 2);

    // Opposite glows move in opposite directions, and anchorMax is set to anchorMin so each glow
    // stays pinned to a single anchor point.
    m_LeftGlow.anchorMin = new Vector2(0.25f, 0.5f) + Vector2.up * offset;
    m_RightGlow.anchorMin = new Vector2(0.75f, 0.5f) + -Vector2.up * offset;
    m_TopGlow.anchorMin = new Vector2(0.5f, 0.75f) + Vector2.right * offset;
    m_BottomGlow.anchorMin = new Vector2(0.5f, 0.25f) + -Vector2.right * offset;

    m_LeftGlow.anchorMax = m_LeftGlow.anchorMin;
    m_RightGlow.anchorMax = m_RightGlow.anchorMin;
    m_TopGlow.anchorMax = m_TopGlow.anchorMin;
    m_BottomGlow.anchorMax = m_BottomGlow.anchorMin;
  }
}

/*
 * Applies m_Offset as the main texture offset of a renderer's material and of any extra renderers,
 * at start and again every frame, so changes to m_Offset show up live.
 */
using UnityEngine;

public class MaterialTileScript : MonoBehaviour
{
  public Renderer m_Renderer;
  public Renderer[] m_AdditionalRenderers;
  public Vector2 m_Offset;
  public bool m_Global; //shares material.

  Material mat;

  void Start()
  {
    if (m_Renderer == null)
      m_Renderer = GetComponent<Renderer>();

    if (m_Renderer != null)
    {
      // With m_Global the shared material is edited, so every object using it shifts too;
      // otherwise the renderer's own material instance is used.
      mat = (m_Global) ? m_Renderer.sharedMaterial : m_Renderer.material;
      mat.mainTextureOffset = m_Offset;
      if (m_AdditionalRenderers != null)
      {
        foreach (Renderer ren in m_AdditionalRenderers)
        {
          ren.material.mainTextureOffset = m_Offset;
        }
      }
    }
  }

  void Update()
  {
    if (mat != null)
    {
      mat.mainTextureOffset = m_Offset;
    }

    if (m_AdditionalRenderers != null)
    {
      foreach (Renderer ren in m_AdditionalRenderers)
      {
        ren.material.mainTextureOffset = m_Offset;
      }
    }
  }
}

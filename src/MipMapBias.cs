/*
 * Sets the mip map bias of an assigned texture at start, or whenever called.
 */
using UnityEngine;

public class MipMapBias : MonoBehaviour {

	public Texture2D m_Texture;

	public float m_Bias;

	void Start () {
		UpdateBias();
	}

	public void UpdateBias()
	{
		if (m_Texture != null)
		{
			m_Texture.mipMapBias = m_Bias;
		}
	}
}

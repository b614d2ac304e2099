/*
 * Every frame, scales its object uniformly by screen aspect over m_ReferenceRatio times m_Scale,
 * clamped to the limits; 16:9 gives 1.778 / 1.333 × 1.2 = 1.6.
 */
using UnityEngine;

public class AutoScaler : MonoBehaviour {

	public float m_ReferenceRatio = 640 / 480.0f;
	public float m_Scale = 1.2f;
	public float m_MinScale = 1.0f;
	public float m_MaxScale = 2.0f;

	void Update () 
	{
		float currentRatio = (float)Screen.width / (float)Screen.height;

		this.transform.localScale = Vector3.one * Mathf.Clamp((currentRatio / m_ReferenceRatio) * m_Scale, m_MinScale, m_MaxScale);
	}
}

/*
 * Shows frames per second and the longest frame in milliseconds in a sibling UI Text, refreshed
 * every m_SampleTime seconds of real time.
 */
using UnityEngine;

/// <summary>
/// FPS-Counter for debug purposes
/// </summary>
public class FPSCounter : MonoBehaviour
{
	/// <summary>
	/// Sampling interval in seconds
	/// </summary>
	public float m_SampleTime = 2f;
	float m_StartTime = -1f;
	/// <summary>
	/// most recent FPS value
	/// </summary>
	int m_FPS = 30;
	float m_NextCalcTime = -1f;
	string m_Format = "{0} fps\n{1} ms";

	float m_MaxFrame;
	int m_SampleFrames;
	float m_StartSampleTime = -1f;

	UnityEngine.UI.Text m_Text;

	void Start()
	{
		m_Text = GetComponent<UnityEngine.UI.Text>();
		m_Text.text = string.Empty;

		Reset();
	}

	void Update()
	{
		// The first frame only marks that updating has begun and is not counted.
		if (m_StartTime < 0)
		{
			m_StartTime = Time.time;
			return;
		}

		// The worst frame uses scaled Time.deltaTime, while the window length uses unscaled real
		// time.
		if (m_MaxFrame < Time.deltaTime) m_MaxFrame = Time.deltaTime;
		m_SampleFrames++;
		if (m_NextCalcTime < Time.realtimeSinceStartup)
		{
			// Rounded average over the window: 120 frames in 2.0 s gives 60.
			m_FPS = (int)(0.5f + ((float)m_SampleFrames) / (Time.realtimeSinceStartup - m_StartSampleTime));
			UpdateText();
			Reset();
		}
	}

	void UpdateText()
	{
		m_Text.text = string.Format(m_Format, m_FPS, (int)(m_MaxFrame * 1000));
	}

	void Reset()
	{
		m_SampleFrames = 0;
		m_MaxFrame = 0;
		m_StartSampleTime = Time.realtimeSinceStartup;
		m_NextCalcTime = m_SampleTime + m_StartSampleTime;
	}
}

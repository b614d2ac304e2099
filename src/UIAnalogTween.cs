/*
 * Counts a displayed value from m_StartValue toward m_EndValue over m_Time seconds. The value goes
 * to whichever score, clock or digit component sits on the same GameObject. Each frame updates the
 * tweened value, but the display is only pushed about every 0.45 s. Stop shows the end value and
 * disables the component.
 */
using UnityEngine;

public class UIAnalogTween : MonoBehaviour
{
	private const float MAX_SAMPLE_TIME = 0.45f;

	public float m_StartValue;

	public float m_EndValue;

	public float m_Time;

	public LeanTweenType m_Type;

	private UIAnalogScore m_Score;

	private UIAnalogClock m_Clock;

	private UIAnalogNumber m_Number;

	private float m_Value;

	/// <summary>
	/// Shared by all instances and holds the Time.time of the last push. At most one instance
	/// pushes its value to the display per frame, and the others keep accumulating time and try
	/// again on a later frame.
	/// </summary>
	private static float s_Claim = -1f;

	private float m_TimeSinceLastSample;

	private float m_TweenTime = -1f;

	private void SetValueTween(float value)
	{
		m_Value = value;
	}

	private void SetValue(long value)
	{
		if (m_Score != null)
		{
			m_Score.SetValue(value);
		}
		if (m_Clock != null)
		{
			m_Clock.SetTime(value);
		}
		if (m_Number != null)
		{
			m_Number.SetValue((int)value);
		}
	}

	private void Start()
	{
		m_Score = GetComponent<UIAnalogScore>();
		m_Clock = GetComponent<UIAnalogClock>();
		m_Number = GetComponent<UIAnalogNumber>();
		StartCount();
	}

	private void StartCount()
	{
		SetValue((long)m_StartValue);
		m_TweenTime = 0f;
	}

	private void LateUpdate()
	{
		if (m_TweenTime >= 0f)
		{
			m_TweenTime += Time.deltaTime;
			if (m_TweenTime >= m_Time)
			{
				SetValueTween(m_EndValue);
				m_TweenTime = 0f;
			}
			else
			{
				// Linear interpolation. With start 0, end 100 and m_Time 2, a tween time of 0.5
				// gives 25.
				float value = (m_EndValue - m_StartValue) * m_TweenTime / m_Time + m_StartValue;
				SetValueTween(value);
			}
		}
		if (m_TimeSinceLastSample >= MAX_SAMPLE_TIME && s_Claim != Time.time)
		{
			m_TimeSinceLastSample = 0f;
			s_Claim = Time.time;
			SetValue((long)m_Value);
		}
		else
		{
			m_TimeSinceLastSample += Time.deltaTime;
		}
	}

	public void Reset()
	{
		LeanTween.cancel(base.gameObject);
		base.enabled = true;
		StartCount();
	}

	public void Stop()
	{
		m_TweenTime = -1f;
		SetValue((long)m_EndValue);
		base.enabled = false;
	}
}

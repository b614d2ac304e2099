/*
 * One flip-style digit. SetValue only records the wanted value. LateUpdate starts a flip when that
 * value differs from the shown one. The static digit's top half switches at once, and its bottom
 * half switches when the flip animation reports completion.
 */
using UnityEngine;

public class UIAnalogNumber : MonoBehaviour
{
	public GameObject m_FullNumber;

	public GameObject m_FlipNumber;

	private int m_CurrentValue;

	/// <summary>
	/// Starts at -1, unlike m_CurrentValue, so a value set before Start still looks like a change.
	/// </summary>
	private int desiredValue = -1;

	private void Start()
	{
		SetValueNoAnimation(m_CurrentValue);
	}

	private void LateUpdate()
	{
		if (desiredValue != m_CurrentValue)
		{
			// The flip card shows the old value on its front and the new value on its back. The
			// new value is passed back through OnSetValueAnimationComplete to update the bottom
			// half once the flip ends.
			m_FlipNumber.GetComponent<UIFlipNumber>().SetValue(m_CurrentValue, desiredValue, OnSetValueAnimationComplete, desiredValue);
			m_FullNumber.GetComponent<UIFullNumber>().SetTopValue(desiredValue);
			m_CurrentValue = desiredValue;
		}
	}

	public void SetValue(int value)
	{
		desiredValue = value;
	}

	public void OnSetValueAnimationComplete(object value)
	{
		m_FullNumber.GetComponent<UIFullNumber>().SetBottomValue((int)value);
	}

	public void SetValueNoAnimation(int value)
	{
		m_FullNumber.GetComponent<UIFullNumber>().SetValue(value);
		desiredValue = value;
		// Both values are made equal so that LateUpdate does not start a flip for this change.
		m_CurrentValue = value;
	}
}

/*
 * A static digit made of two halves that can show different values while a flip is in progress.
 */
using UnityEngine;

public class UIFullNumber : MonoBehaviour
{
	public GameObject m_TopHalf;

	public GameObject m_BottomHalf;

	public void SetValue(int value)
	{
		SetTopValue(value);
		SetBottomValue(value);
	}

	public void SetTopValue(int value)
	{
		UIHalfNumber component = m_TopHalf.GetComponent<UIHalfNumber>();
		component.SetValue(value);
	}

	public void SetBottomValue(int value)
	{
		UIHalfNumber component = m_BottomHalf.GetComponent<UIHalfNumber>();
		component.SetValue(value);
	}
}

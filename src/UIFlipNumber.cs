/*
 * The animated flap of a flip digit. It starts hidden and records its resting pose. Each SetValue
 * puts it back in that pose with the old value on top and the new one below. It then rotates the
 * flap 180 degrees over 0.25 s while lowering it by 1 and moving it 0.1 toward negative z. It
 * hides again when the rotation ends and invokes the stored callback.
 */
using System;
using UnityEngine;

public class UIFlipNumber : UIFullNumber
{
	private Vector3 m_StartPosition;

	private Quaternion m_StartRotation;

	private Action<object> m_OnSetValueComplete;

	private object m_OnSetValueCompleteParam;

	private void Start()
	{
		base.gameObject.SetActive(false);
		m_StartPosition = base.gameObject.transform.localPosition;
		m_StartRotation = base.gameObject.transform.localRotation;
	}

	public void SetValue(int frontValue, int backValue, Action<object> onComplete, object onCompleteParam)
	{
		m_OnSetValueComplete = onComplete;
		m_OnSetValueCompleteParam = onCompleteParam;
		SetTopValue(frontValue);
		SetBottomValue(backValue);
		base.gameObject.transform.localPosition = m_StartPosition;
		base.gameObject.transform.localRotation = m_StartRotation;
		base.gameObject.SetActive(true);
		float num = 0.25f;
		// Only the rotation tween carries the completion, and the move tweens use the same
		// duration, so all three end together.
		LeanTween.rotateAroundLocal(base.gameObject, Vector3.left, 180f, num).setOnComplete(AnimateNewValueComplete);
		LeanTween.moveLocalY(base.gameObject, m_StartPosition.y - 1f, num);
		LeanTween.moveLocalZ(base.gameObject, m_StartPosition.z - 0.1f, num);
	}

	private void AnimateNewValueComplete()
	{
		base.gameObject.SetActive(false);
		if (m_OnSetValueComplete != null)
		{
			m_OnSetValueComplete(m_OnSetValueCompleteParam);
		}
	}
}

/*
 * A two-state slider switch. onClick flips the value unless the toggle is non-interactable, moves
 * the handle, fills or empties the bar and reports the new value to one registered callback.
 * setValue changes the visuals without calling back, and setInteractable greys the parts to 0.32.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIToggle : MonoBehaviour
{

	public float leftX;
	public float rightX;
	public RectTransform handle;
	public Image sliderFull;
	
	
	private System.Action<bool> callback;

	private bool value = true;
	private bool interactable = true;

	public void setValue(bool _value)
	{
		value = _value;

		// The handle goes to leftX for false and rightX for true, with the pivot offset placing
		// its left edge there; for example, pivot 0.5, width 40 and rightX 100 give x 120.
		float newX = (rightX - leftX) * (value ? 1f : 0f) + leftX;
		handle.localPosition = new Vector3(newX + handle.pivot.x * handle.rect.width, handle.localPosition.y, handle.localPosition.z);

		sliderFull.fillAmount = value ? 1f : 0f;
	}

	public void setInteractable(bool value)
	{
		this.interactable = value;

		Color col = value?Color.white:new Color(.32f, .32f, .32f);
		sliderFull.color = col;
		handle.GetComponent<UnityEngine.UI.Image>().color = col;

		GameObject o = this.gameObject.FindChildByName("lowText");
		if(o != null)
			o.GetComponent<UnityEngine.UI.Text>().color = col;

		o = this.gameObject.FindChildByName("highText");
		if(o != null)
			o.GetComponent<UnityEngine.UI.Text>().color = col;
	}

	/// <summary>
	/// Replaces any earlier callback, so only one is kept.
	/// </summary>
	public void registerOnValueChangedBySliderCallback(Action<bool> callback)
	{
		this.callback = callback;
	}

	public void onClick()
	{
		if(!interactable)
		{
			return;
		}
		setValue(!value);

		if(callback != null)
			callback(value);
	}


}

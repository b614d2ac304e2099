/*
 * A horizontal drag slider that holds a 0–1 value and maps it both to a handle x between leftX and
 * rightX and to an image fill amount. While dragging, Update moves the value by the pointer's x
 * movement each frame. The single registered callback fires only when dragging stops.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UISlider : MonoBehaviour
{
	public float leftX;
	public float rightX;
	public RectTransform handle;
	public Image sliderFull;

	Action<float> callback;

	bool isDragging;
	float startDraggingXValue = -1;
	float value = 1.0f;

	public void setValue( float _value )
	{
		value = Mathf.Clamp01( _value );
		// For example, with leftX -100, rightX 100 and value 0.25, xPos is -50. A pivot of 0.5 on
		// a handle 20 wide then adds 10, giving -40.
		float xPos = ( rightX - leftX ) * value + leftX;
		handle.localPosition = new Vector3( xPos + handle.pivot.x * handle.rect.width, handle.localPosition.y, handle.localPosition.z );

		sliderFull.fillAmount = value;
	}


	public void registerOnValueChangedBySliderCallback( Action<float> callback )
	{
		// Only one callback is kept, so registering again replaces the previous one.
		this.callback = callback;
	}


	public void onStartDragging()
	{
		isDragging = true;

		Vector2 startPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle( GetComponent<RectTransform>(), Input.mousePosition, null, out startPosition );

		startDraggingXValue = startPosition.x;
	}


	public void onStopDragging()
	{
		isDragging = false;

		if( callback != null )
			callback( value );
	}


	private void Update()
	{
		if( !isDragging )
			return;
		Vector2 mousePosition;
		RectTransform trans = GetComponent<RectTransform>();
		RectTransformUtility.ScreenPointToLocalPointInRectangle( trans, Input.mousePosition, null, out mousePosition );

		float xPos = mousePosition.x;		

		float delta = xPos - startDraggingXValue;
		// Dividing by the negated range and then subtracting amounts to adding dx/(rightX-leftX).
		// With a range of 200, moving the pointer 50 to the right adds 0.25, and setValue clamps
		// the result.
		delta /= -( rightX - leftX );

		setValue( value - delta );

		// Resetting the reference point each frame makes every step incremental.
		startDraggingXValue = xPos;
	}
}

using UnityEngine;

/// <summary>
/// A panel that slides between two places as animatablePosition runs from 0 to 1. Center is
/// where the panel was laid out; Up, Down, Left and Right are that place moved by the height or
/// width of the canvas the panel is on (of the screen when there is none), which puts the panel
/// just out of view on that side. The panel starts at positionAtZero.
/// </summary>
public class UISlideablePanel : MonoBehaviour
{
	/// <summary>
	/// Stored as integers in scenes; append new members rather than reordering.
	/// </summary>
	public enum Position
	{
		Up,
		Down,
		Left,
		Right,
		Center
	}

	public Position positionAtZero = Position.Down;
	public Position positionAtOne = Position.Center;

	private float position;

	private bool homeKnown;
	private Vector3 home;

	/// <summary>
	/// 0 puts the panel at positionAtZero and 1 at positionAtOne. Values in between, and values
	/// past either end such as an overshooting ease gives, put it on the line through the two.
	/// </summary>
	public float animatablePosition
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
			rememberHome();
			transform.localPosition = Vector3.LerpUnclamped( placeOf( positionAtZero ), placeOf( positionAtOne ), value );
		}
	}

	void Awake()
	{
		rememberHome();
	}

	void Start()
	{
		animatablePosition = position;
	}

	/// <summary>
	/// Keeps the laid-out place as Center, once, before the panel is first moved.
	/// </summary>
	private void rememberHome()
	{
		if(homeKnown)
			return;

		home = transform.localPosition;
		homeKnown = true;
	}

	private Vector3 placeOf( Position place )
	{
		Vector2 span = visibleSpan();

		switch(place)
		{
		case Position.Up:
			return home + new Vector3( 0, span.y, 0 );
		case Position.Down:
			return home - new Vector3( 0, span.y, 0 );
		case Position.Left:
			return home - new Vector3( span.x, 0, 0 );
		case Position.Right:
			return home + new Vector3( span.x, 0, 0 );
		default:
			return home;
		}
	}

	/// <summary>
	/// Width and height of the view in the units of the panel's parent: the rect of the canvas
	/// above the panel, or the screen in pixels when there is no canvas.
	/// </summary>
	private Vector2 visibleSpan()
	{
		Transform parent = transform.parent;
		Canvas canvas = parent != null ? parent.GetComponentInParent<Canvas>() : null;
		RectTransform canvasRect = canvas != null ? canvas.transform as RectTransform : null;

		Vector3 size = new Vector3( Screen.width, Screen.height, 0 );

		if(canvasRect != null)
		{
			size = Vector3.Scale( new Vector3( canvasRect.rect.width, canvasRect.rect.height, 0 ), canvasRect.lossyScale );
		}

		Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;

		return new Vector2( inParentUnits( size.x, parentScale.x ), inParentUnits( size.y, parentScale.y ) );
	}

	private static float inParentUnits( float worldLength, float parentScale )
	{
		return Mathf.Approximately( parentScale, 0 ) ? worldLength : worldLength / Mathf.Abs( parentScale );
	}
}

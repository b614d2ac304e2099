/*
 * Drives a horizontal cover-flow carousel of UI items from touch input. It keeps a fractional
 * scroll position in item units alongside the integer index of the centred item. Drags are
 * converted into world-space deltas that shift the position, step the index whenever it crosses a
 * half-item threshold, and immediately re-lay-out every item. On release, the carousel either
 * starts a momentum tween that keeps feeding drags or snaps to the index with a 0.2 second
 * animation. Each index change goes to the optional handler, and layout needs Camera.main, a
 * parent transform for the items and a Canvas on each item.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CoverFlow : ITouchable
{
	private Action<int> onChangeHandler;

	private List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Index of the centred item; percentageMoved is the continuous position that it trails.
	/// </summary>
	private int _currentIndex = 0;

	/// <summary>
	/// Scroll position in item units: 2.3 means 30% of the way from item 2 toward item 3.
	/// </summary>
	private float percentageMoved;
	private float sensitivity = 0.03f;

	private float startTouchPercentage;
	private Vector2 startTouchPos;

	private float lastDirection;

	private float startedMoveTime;

	/// <summary>
	/// Position values at which the index steps up or down, kept half an item on either side of
	/// currentIndex.
	/// </summary>
	private float nextUpperThreshold = 0.5f;
	private float nextLowerThreshold = -0.5f;

	/// <summary>
	/// Makes the sorting-order swap in changeSortingOrder run only once per snap animation.
	/// </summary>
	private bool sortingChanged = false;

	public Vector3 centerPosition = Vector3.zero;

	//Handlers: onChange(index:int)

	private int currentIndex
	{
		get
		{
			return _currentIndex;
		}
		set
		{
			// Out-of-range values are ignored silently, so an empty list or a bad setIndex
			// argument leaves the previous index in place.
			if(value < items.Count && value >= 0)
				_currentIndex = value;
		}
	}

	public CoverFlow( Action<int> onChangeHandler = null )
	{
		this.onChangeHandler = onChangeHandler;
	}

	public void setItems( List<GameObject> items )
	{
		this.items = items;

		currentIndex = 0;

		updateItems();
	}

	public void setIndex(int index)
	{
		currentIndex = index;
		updateItemsAnimated();
	}

	private int getCurrentIndex()
	{
		return currentIndex;
	}

	private void setCurrentIndex( int newIndex )
	{
		currentIndex = newIndex;
	}

	/// <summary>
	/// Offsets the parent's screen point by the pixel delta and converts back, giving a world-space
	/// delta at the depth of the items' parent; needs at least one item.
	/// </summary>
	private Vector2 transformToWorldspace( Vector2 vec )
	{
		Vector3 parentScreenPos = Camera.main.WorldToScreenPoint( items[ 0 ].transform.parent.transform.position );
		Vector3 worldPos = Camera.main.ScreenToWorldPoint( parentScreenPos + (Vector3)vec );

		return worldPos - items[ 0 ].transform.parent.transform.position;
	}

	#region ITouchable_Methods

	public bool onTouchBegin( Vector2 pos )
	{
		this.startTouchPos = pos;
		this.startTouchPercentage = percentageMoved;

		// Re-centres the step thresholds on the current index, since a previous gesture may have
		// left them elsewhere.
		this.nextUpperThreshold = currentIndex + 0.5f;
		this.nextLowerThreshold = currentIndex - 0.5f;

		// Stops every running LeanTween tween, not only this carousel's, so the finger takes over
		// from where the items currently are.
		LeanTween.cancelAll(false);
		startedMoveTime = Time.time;

		return true;
	}

	public void onTouchMove( Vector2 pos )
	{
		Vector3 worldDelta = transformToWorldspace( pos - startTouchPos );
		// Storing the latest position makes each move report only the delta since the previous
		// event.
		startTouchPos = pos;

		processMove( worldDelta.x );
	}

	public void onTouchEnd()
	{
		float timeSpend = startedMoveTime - Time.time;
		// speed is the position change over the gesture divided by timeSpend.
		float speed = (percentageMoved - startTouchPercentage) / timeSpend;

		// A fast release hands over to a one-second tween from 0.4*speed down to 0; each value is
		// fed to processMove as a further drag, and onTouchEnd runs again when it completes.
		if(Mathf.Abs( speed ) > 10f)
		{
			LeanTween.cancel( items[ 0 ].gameObject );
			LeanTween.value(items[0].gameObject, 0.4f * speed, 0, 1).setOnUpdate( (float x ) =>
			{
				this.longSwipe( x );
			}).setOnComplete(this.onTouchEnd);

			return;
		}

		// More than half an item away from the index, step once in the direction of the last drag;
		// a positive drag x lowers the position, so it lowers the index.
		if(Mathf.Abs( percentageMoved - currentIndex ) > 0.5f)
		{
			if(lastDirection > 0)
			{
				currentIndex--;
				notifyCallback();
			}
			else
			{
				currentIndex++;
				notifyCallback();
			}
		}

		updateItemsAnimated();
	}

	#endregion ITouchable_Methods

	private void processMove(float x)
	{
		// With sensitivity 0.03, a 10-unit world drag to the right moves the position 0.3 items
		// toward lower indices.
		percentageMoved -= x * sensitivity;
		lastDirection = Mathf.Sign( x );

		// Overscroll is clamped at 0.9 items beyond either end.
		if(percentageMoved < -0.9f)
		{
			percentageMoved = -0.9f;
		}

		if(percentageMoved > items.Count + 0.9f)
		{
			percentageMoved = items.Count + 0.9f;
		}

		// Example: at index 2 the thresholds are 2.5 and 1.5; a position of 2.6 steps to index 3
		// and moves them to 3.5 and 2.5, so the index changes at most one step per call.
		if(percentageMoved > nextUpperThreshold && currentIndex < items.Count - 1)
		{
			currentIndex++;
			nextUpperThreshold++;
			nextLowerThreshold++;

			notifyCallback();
		}

		if(percentageMoved < nextLowerThreshold && currentIndex > 0)
		{
			currentIndex--;
			nextUpperThreshold--;
			nextLowerThreshold--;

			notifyCallback();
		}

		updateItems();
	}

	private void longSwipe( float x )
	{
		processMove( x );
	}

	private void updateItems()
	{
		sortingChanged = false;

		for(int i = 0; i < items.Count; i++)
		{
			// Tilt grows with distance from the centre: distance 0 gives about 64°, distance 1
			// about 71°, and from distance 4 on Lerp clamps to 90°.
			float rotationY = Mathf.Lerp( 45f, 90f, (Mathf.Abs( i - currentIndex ) + 3f) / 7f );

			Vector3 angle = Vector3.zero;

			if(i < currentIndex)
			{
				angle = new Vector3( 0, -rotationY, 0 );
			}
			else if(i > currentIndex)
			{
				angle = new Vector3( 0, rotationY, 0 );
			}

			if(i == currentIndex - 1)
			{
				angle = new Vector3( 0, -rotationY, 0 );
			}
			else if(i == currentIndex + 1)
			{
				angle = new Vector3( 0, rotationY, 0 );
			}

			// The centred item turns away by the fraction moved, while the neighbour being
			// approached turns back toward 0° below.
			if(i == currentIndex)
			{
				if(percentageMoved > currentIndex)
				{
					angle = new Vector3( 0, Mathf.Lerp( 0, -rotationY, percentageMoved - currentIndex ), 0 );
				}
				else
				{
					angle = new Vector3( 0, Mathf.Lerp( 0, rotationY, currentIndex - percentageMoved ), 0 );
				}
			}

			if(percentageMoved > currentIndex && i == currentIndex + 1)
			{
				angle = new Vector3( 0, Mathf.Lerp( rotationY, 0, percentageMoved - currentIndex ), 0 );
			}

			if(percentageMoved < currentIndex && i == currentIndex - 1)
			{
				angle = new Vector3( 0, Mathf.Lerp( -rotationY, 0, currentIndex - percentageMoved ), 0 );
			}

			items[ i ].transform.localRotation = Quaternion.Euler( angle );

			// Items sit 75 units further back per item of distance, capped at 600; the centred and
			// approached items blend toward -200, in front.
			float depth = +75f * Mathf.Abs( i - percentageMoved );

			if(depth > 600)
			{
				depth = 600;
			}

			if(percentageMoved > currentIndex && i == currentIndex + 1)
			{
				depth = Mathf.Lerp( depth, -200, percentageMoved - currentIndex );
			}

			if(percentageMoved >= currentIndex && i == currentIndex)
			{
				depth = Mathf.Lerp( -200, depth, percentageMoved - currentIndex );
			}

			if(percentageMoved < currentIndex && i == currentIndex - 1)
			{
				depth = Mathf.Lerp( depth, -200, currentIndex - percentageMoved );
			}

			if(percentageMoved < currentIndex && i == currentIndex)
			{
				depth = Mathf.Lerp( -200, depth, currentIndex - percentageMoved );
			}

			// x = 125*d + 250*atan(0.9*d), where d = i - position, spreads close neighbours wide
			// and later items evenly: d=1 gives about 308, d=2 about 516.
			items[ i ].transform.localPosition = centerPosition + new Vector3( 125 * (i - percentageMoved) + 250 * Mathf.Atan( (i - percentageMoved) * 0.9f ), 0, depth );

			// Nearer items draw on top: sorting order is 9 minus the rounded distance.
			items[ i ].GetComponent<Canvas>().sortingOrder = (int)Mathf.Round( -Mathf.Abs( i - percentageMoved ) + 10 - 1 );

			// Darkening alpha is 1 - ((4 - d) / 4)²: clear at the centre, 0.75 at distance 2,
			// opaque at distance 4.
			float darkeningCoverVisibility = (-Mathf.Abs( i - percentageMoved ) + 4) * 0.25f;

			if(items[ i ].FindChildByName("DarkeningCover") != null)
			{
				items[ i ].FindChildByName("DarkeningCover").GetComponent<UnityEngine.UI.Image>().color = new Color( 0, 0, 0, 1 - darkeningCoverVisibility * darkeningCoverVisibility );
			}
		}
	}

	private void updateItemsAnimated()
	{
		// The resting layout has no fractional offset, so the position is snapped to the index
		// before targets are computed.
		percentageMoved = currentIndex;
		sortingChanged = false;

		float animationTime = 0.2f;

		LeanTween.cancelAll(false);

		for(int i = 0; i < items.Count; i++)
		{
			float rotationY = Mathf.Lerp( 45f, 90f, (Mathf.Abs( i - currentIndex ) + 3f) / 7f );

			Vector3 angle = Vector3.zero;

			if(i < currentIndex)
			{
				angle = new Vector3( 0, -rotationY, 0 );
			}
			else if(i > currentIndex)
			{
				angle = new Vector3( 0, rotationY, 0 );
			}

			if(i == currentIndex - 1)
			{
				angle = new Vector3( 0, -rotationY, 0 );
			}
			else if(i == currentIndex + 1)
			{
				angle = new Vector3( 0, rotationY, 0 );
			}

			// Targets match updateItems with the position equal to the index; rotation and
			// position animate over 0.2 s, while darkening is applied at once.
			LeanTween.rotateLocal( items[ i ], angle, animationTime );

			float depth = +75f * Mathf.Abs( i - currentIndex );

			if(depth > 600)
			{
				depth = 600;
			}

			if(i == currentIndex)
			{
				depth = -200;
			}

			float darkeningCoverVisibility = (-Mathf.Abs( i - currentIndex ) + 4) * 0.25f;

			LeanTween.moveLocal( items[ i ], centerPosition + new Vector3( 125 * (i - currentIndex) + 250 * Mathf.Atan( (i - currentIndex) * 0.9f ), 0, depth ), animationTime );
			if(items[ i ].FindChildByName("DarkeningCover") != null)
			{
				items[ i ].FindChildByName("DarkeningCover").GetComponent<UnityEngine.UI.Image>().color = new Color( 0, 0, 0, 1 - darkeningCoverVisibility * darkeningCoverVisibility );
			}

			// Sorting order is not tweened; a 0-to-1 value tween on the centred item swaps it
			// halfway through the move.
			if(i == currentIndex)
			{
				LeanTween.value( items[ i ], 0, 1, animationTime ).setOnUpdate( (float x ) =>
				{
					changeSortingOrder( x );
				} );
			}
		}
	}

	private void changeSortingOrder( float x )
	{
		// Applies the final sorting order once, the first time the tween passes its midpoint.
		if(x > 0.5f && !sortingChanged)
		{
			for(int i = 0; i < items.Count; i++)
			{
				if(i < 0 || i > items.Count - 1)
					continue;
				items[ i ].GetComponent<Canvas>().sortingOrder = (int)Mathf.Round( -Mathf.Abs( i - currentIndex ) + 10 - 1 );
			}
			sortingChanged = true;
		}
	}

	/// <summary>
	/// Called on each index step, so a multi-item drag reports every intermediate index.
	/// </summary>
	private void notifyCallback()
	{
		if(onChangeHandler != null)
			onChangeHandler( currentIndex );
	}

}

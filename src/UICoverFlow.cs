using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cover flow component for a row of card objects. The carousel itself is a CoverFlow: this
/// component hands it the cards and turns the flow calls of the pan and tap detectors (pan by a
/// number of cards, settle, fling, tap, jump to an index) into its touch and index calls. A flow
/// distance is counted in cards, so Flow(1f) moves the carousel on by one card. The fling runs
/// in Update; CoverFlow's own animations run on LeanTween.
/// </summary>
public class UICoverFlow : MonoBehaviour
{
	/// <summary>
	/// Cards CoverFlow moves per world unit dragged, against the drag direction.
	/// </summary>
	private const float coverFlowSensitivity = 0.03f;

	/// <summary>
	/// Seconds a fling takes to run down to rest, as long as CoverFlow's own fling.
	/// </summary>
	private const float inertiaDuration = 1f;

	private CoverFlow coverFlow;
	private List<GameObject> items = new List<GameObject>();

	private Action<int> onActiveIndex;
	private int activeIndex;

	private bool isDragging;
	private float dragStartTime;
	private Vector2 touchPosition;

	private float inertiaSpeed;
	private float inertiaTimeLeft;

	/// <summary>
	/// Made on first use and again after clear(), so each set of cards starts from a fresh
	/// carousel at index 0.
	/// </summary>
	private CoverFlow carousel
	{
		get
		{
			if(coverFlow == null)
				coverFlow = new CoverFlow( onCoverFlowIndex );
			return coverFlow;
		}
	}

	/// <summary>
	/// Sets the one handler told the index of the front card whenever it changes; a later call
	/// replaces the earlier handler.
	/// </summary>
	public void registerCallback( Action<int> onActiveIndex )
	{
		this.onActiveIndex = onActiveIndex;
	}

	/// <summary>
	/// Appends a card. The first card's local position becomes the centre of the row, and the row
	/// is laid out again with the first card in front.
	/// </summary>
	public void addGameObject( GameObject item )
	{
		if(items.Count == 0)
			carousel.centerPosition = item.transform.localPosition;

		items.Add( item );
		carousel.setItems( items );
		activeIndex = 0;
	}

	/// <summary>
	/// Forgets all cards and stops any drag or fling; the card objects themselves are left alone.
	/// </summary>
	public void clear()
	{
		stopMoving();
		items = new List<GameObject>();
		coverFlow = null;
		activeIndex = 0;
	}

	/// <summary>
	/// Animates the row to bring the card at index to the front and reports it to the handler.
	/// An index outside the cards does nothing.
	/// </summary>
	public void Flow( int index )
	{
		stopMoving();

		if(index < 0 || index >= items.Count)
			return;

		activeIndex = index;
		carousel.setIndex( index );
		notifyCallback( index );
	}

	/// <summary>
	/// Pans the row by delta cards, positive towards the later cards. The first pan after the row
	/// has come to rest starts a drag, which Flow() ends; a running fling stops.
	/// </summary>
	public void Flow( float delta )
	{
		inertiaTimeLeft = 0;
		move( delta );
	}

	/// <summary>
	/// Ends the drag: the row settles on the nearest card, or flings on if the drag was fast.
	/// Without a drag this does nothing.
	/// </summary>
	public void Flow()
	{
		inertiaTimeLeft = 0;

		if(!isDragging)
			return;

		isDragging = false;

		// A drag that began this frame has no time to measure a speed over, so it settles on the
		// front card.
		if(Time.time == dragStartTime)
		{
			carousel.setIndex( activeIndex );
			return;
		}

		carousel.onTouchEnd();
	}

	/// <summary>
	/// Brings the card that holds the tapped object to the front. Taps on the front card or on
	/// anything outside the cards do nothing.
	/// </summary>
	public void Flow( GameObject tapped )
	{
		int index = indexOf( tapped );

		if(index < 0 || index == activeIndex)
			return;

		Flow( index );
	}

	/// <summary>
	/// Lets the row run on after a pan: it moves speed cards in the next frame, then less each
	/// frame until it stops after a second and settles.
	/// </summary>
	public void Inertia( float speed )
	{
		if(items.Count == 0)
			return;

		inertiaSpeed = speed;
		inertiaTimeLeft = inertiaDuration;
	}

	void Update()
	{
		if(inertiaTimeLeft <= 0)
			return;

		inertiaTimeLeft -= Time.deltaTime;

		if(inertiaTimeLeft <= 0)
		{
			Flow();
			return;
		}

		move( inertiaSpeed * inertiaTimeLeft / inertiaDuration );
	}

	private void move( float delta )
	{
		if(items.Count == 0)
			return;

		if(!isDragging)
		{
			isDragging = true;
			dragStartTime = Time.time;
			touchPosition = Vector2.zero;
			carousel.onTouchBegin( touchPosition );
		}

		touchPosition += screenDragFor( delta );
		carousel.onTouchMove( touchPosition );
	}

	/// <summary>
	/// The screen drag that makes CoverFlow move by delta cards. CoverFlow maps a screen drag to a
	/// world drag at the cards' parent through the main camera, so this maps the other way.
	/// </summary>
	private Vector2 screenDragFor( float delta )
	{
		Camera camera = Camera.main;
		Vector3 origin = items[ 0 ].transform.parent.position;
		Vector3 target = origin + new Vector3( -delta / coverFlowSensitivity, 0, 0 );

		return camera.WorldToScreenPoint( target ) - camera.WorldToScreenPoint( origin );
	}

	private int indexOf( GameObject tapped )
	{
		if(tapped == null)
			return -1;

		for(int i = 0; i < items.Count; i++)
		{
			if(items[ i ] != null && tapped.transform.IsChildOf( items[ i ].transform ))
				return i;
		}

		return -1;
	}

	private void stopMoving()
	{
		inertiaTimeLeft = 0;
		isDragging = false;
	}

	private void onCoverFlowIndex( int index )
	{
		activeIndex = index;
		notifyCallback( index );
	}

	private void notifyCallback( int index )
	{
		if(onActiveIndex != null)
			onActiveIndex( index );
	}
}

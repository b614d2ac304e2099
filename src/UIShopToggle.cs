/*
 * Slides the store panels in and out and moves the map camera between the store and the last
 * unlocked node. Visibility is kept in a static field that all instances share, and Start resets
 * it to false. Every entry point returns early while the profile screen or the settings panel is
 * open. After the slide, a second tween waits before scrolling the store to the first unvisited
 * item.
 */
using UnityEngine;

public class UIShopToggle : MonoBehaviour
{
	public UISlideablePanel[] panels;
	public MapScreen mapScreen;

	static bool isStoreUIVisible = false;

	public bool isStoreActive
	{
		get{ return isStoreUIVisible; }
	}

	private void Start()
	{
		isStoreUIVisible = false;
	}

	public void onStoreToggle()
	{
		if (UIProfiles.isProfileScreenVisible() || MapScreen.Instance.settingsPanel.activeSelf)
			return;

		ToggleStoreUI(true);
        MapScreenCameraController.transitionCameraTo( MapScreenCameraController.CameraTargets.Store );
		if( mapScreen != null )
		{
			mapScreen.isShop = true;
			mapScreen.alreadyClickedANode = true;
		}
	}

	/// <summary>
	/// Does nothing if the requested state already holds. The target item is captured before the
	/// tween and is only chosen when no tutorial is playing; otherwise it stays null.
	/// </summary>
	public void ToggleStoreUI( bool show )
	{		
		if (UIProfiles.isProfileScreenVisible() || MapScreen.Instance.settingsPanel.activeSelf)
			return;

		MapScreen.Instance.setIgnoreThisTap();
		if( panels == null )
			return;

		if (isStoreUIVisible == show)
			return;

		//update store items to new items 

		string itemToMoveTo = null;

		if(NewStoreItemsHelper.Instance.getUnvisitedStoreItems().Length > 0 && MapScreen.Instance.noTutorialsArePlaying())
			itemToMoveTo = NewStoreItemsHelper.Instance.getUnvisitedStoreItems()[0];

		UIStore.newUnlockedItems.Clear();

		isStoreUIVisible = show;
		mapScreen.isShop = show;


		float startValue = 0.0f;
		float endValue = 1.0F;

		if (!show) {
			startValue = 1.0f;
			endValue = 0.0f;
		}
		else // when opening the store we should close the info panel
		{
			MapScreen.Instance.hideInfoPanel ();
		}

		// Cancels any running tween on this object first, so that a quick reopen does not fight a
		// close that is still animating.
		LeanTween.cancel (gameObject);
		// Opening animates the panels from 0 to 1 over 0.7 seconds, and closing animates them from
		// 1 to 0.
		LeanTween.value( gameObject, startValue, endValue, 0.7f ).setEase( LeanTweenType.easeInOutQuad ).setOnUpdate( (float v) =>
			{
				panels.forEach( (UISlideablePanel panel) => { panel.animatablePosition = v; } );
			} ).setOnComplete( ()=>{

				// The values of this tween are unused. It serves only as a 0.5-second delay before
				// the store, found by the name "StorePanel", scrolls to the captured item.
				LeanTween.value( gameObject, 0.0f, 1.0f, 0.5f ).setOnComplete( () => {
					UIStore store = GameObject.Find( "StorePanel" ).GetComponent<UIStore>();
					store.moveTo( itemToMoveTo );
				});

			});

	}




	/// <summary>
	/// Closes the store, then moves the camera to the last unlocked node. When the camera arrives,
	/// if an unlocked index exists (-1 means none) and shouldShowInfoPanel is true, it simulates a
	/// click on that node so its info panel opens.
	/// </summary>
	public void onMapToggle( bool shouldShowInfoPanel = true )
	{
		if ( UIProfiles.isProfileScreenVisible() || MapScreen.Instance.settingsPanel.activeSelf )
			return;
		ToggleStoreUI( false );

		if( mapScreen != null )
		{
			mapScreen.isShop = false;

			MapScreen.Instance.hideInfoPanel();

			MapScreenCameraController.transitionCameraTo( MapScreenCameraController.CameraTargets.LastUnlockedNode, mapScreen.GetNodePosition( mapScreen.GetLastUnlockedLevelIndex() ), () =>
				{
				int locationIndex = mapScreen.getLocationIndex( MapScreen.currentLocation );
				MapNode[] nodes = mapScreen.mapLocations[locationIndex].mapNodes;
				int val = mapScreen.GetLastUnlockedLevelIndex();

				if (val != -1 && shouldShowInfoPanel)
				{
					nodes[val].getNodeBase().onClick(mapScreen.levels[val]);
				}
			});
		}
	}
}

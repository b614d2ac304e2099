/*
 * Holds the Inspector-configured data for one step of an animation queue and runs that step. run()
 * clears finished and then dispatches on type to an action, and most actions live as extension
 * methods in the other files. The owning UIAnimationQueue polls isFinished() every frame and only
 * moves on once an action, tween or button press has set finished. Fields are shared across item
 * types: playWhenFailed also serves as the target queue for jump, stop and play actions, and text
 * also holds the name to jump to.
 */
using System;


using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AnimationQueueItem : Listener,
	AwaitingNextPowerPhaseEventListener,
	PowerActivatedEventListener,
	PowerCancelledEventListener,
		
	UserInteractionAcceptedEventListener,
	UserInteractionRejectedEventListener
{
	[HideInInspector]
	public bool showProperties;
	[HideInInspector]
	public bool showArray;

	/// <summary>
	/// UIAnimationQueue skips a disabled item without calling run().
	/// </summary>
	public bool disabled;
	/// <summary>
	/// Chooses which action run() dispatches to.
	/// </summary>
	public AnimationItemType type;
	/// <summary>
	/// Also the name UIAnimationQueue matches when a jump is requested, and it appears in
	/// enable/disable warnings.
	/// </summary>
	public string description;

	[HideInInspector]
	public int arraySize = -1;


	#region animation data

	/// <summary>
	/// This is an Animator; doAnimation plays a state on it by name.
	/// </summary>
	public Animator animationClip;
	/// <summary>
	/// Read by doAnimation and doFade; when false, the item counts as finished as soon as its
	/// action starts.
	/// </summary>
	public bool waitForAnimationToFinish = true;
	public string[] animationStates;
	/// <summary>
	/// Indexes both animationStates and the controller's clip list.
	/// </summary>
	public int selectedAnimationState;
	/// <summary>
	/// doAnimation overwrites this with the selected clip's length.
	/// </summary>
	public float waitTime = 1.0f;

	#endregion

	#region wait for text data

	/// <summary>
	/// SetText shows this string, and GoToItemInQueue uses it as the description of the target
	/// item.
	/// </summary>
	public string text = string.Empty;
	public TextMesh textObject3d;
	public Text textObject;
	public Vector2 textPositionOffset = Vector2.zero;

	#endregion

	#region wait for slide data
	public SlideType slideType;
	public UISlideablePanel slideObject;
	public float slideScaler = 1;
	/// <summary>
	/// doFade also uses this as the fade duration.
	/// </summary>
	public float slideTime = 1;
	public float additionalWaitTime = 0;
	public LeanTweenType slideEaseType = LeanTweenType.easeOutBack;
	#endregion

	#region fade and enable/disable

	/// <summary>
	/// Null entries are skipped with a warning.
	/// </summary>
	public UnityEngine.GameObject[] enablingGameObject = new UnityEngine.GameObject[0];
	public FadeType imageFadeType;
	public UnityEngine.GameObject[] imagesForFading = new UnityEngine.GameObject[0];

	#endregion

	/// <summary>
	/// Polled by the queue; run() resets it and the action, a tween callback or a button press sets
	/// it.
	/// </summary>
	public bool finished;

	#region on button click stuff

	/// <summary>
	/// The queue's button handlers read this to decide which press finishes the item.
	/// </summary>
	public InteractionType waitForInteractionType;

	#endregion

	#region highlight area data

	public enum HighlightAction
	{
		Highlight,
		DisableHighlight
	}
	public HighlightAction highlightAction;

	/// <summary>
	/// The highlight rectangle is inclusive at both ends: startX 2 and endX 4 give a width of 3.
	/// </summary>
	public int startX;
	public int startY;

	public int endX;
	public int endY;


	#endregion

	#region play animation queue

	/// <summary>
	/// Besides a fallback queue, this is the queue targeted by GoToItemInQueue, StopAnimationQueue
	/// and PlayAnimationQueue.
	/// </summary>
	public UIAnimationQueue playWhenFailed;
	/// <summary>
	/// Set by doPlayAnimationQueue so the parent queue can forward button presses to the nested
	/// queue.
	/// </summary>
	public UIAnimationQueue childAnimation;
	public bool restartAfterFailingAnimation;

	#endregion
	public UIAnimationQueue playAfterTimeout;
	public float timeOut;
	public bool doTimeoutAgain;

	public PowerType powerActivationWait;

	#region vars for navigation actions
	public string beginLevelLocation;
	/// <summary>
	/// One-based; doBeginLevel subtracts 1.
	/// </summary>
	public int beginLevelNumber;

	public UnityEngine.Camera cam1;
	public UnityEngine.Camera cam2;

	public PauseState pauseStateWhat;

	public enum PauseState
	{
		Pause,
		Resume
	}
	#endregion



	[HideInInspector]
	public UnityEngine.GameObject tmpGO;

	public void run()
	{
		// Cleared first so that an item re-run by a looping or jumping queue is not treated as
		// already done.
		finished = false;
		switch(type)
		{
			case AnimationItemType.Animation:
				this.doAnimation();
			break;

			case AnimationItemType.DisableGameObject:
				this.doEnableDisableGO(false);
			break;
			
			case AnimationItemType.EnableGameObject:
				this.doEnableDisableGO(true);
			break;

			case AnimationItemType.Fade:
				this.doFade();
			break;

			case AnimationItemType.SetText:
				this.doSetText();
			break;

			case AnimationItemType.Slide:
				this.doSlide();
			break;

			case AnimationItemType.Wait:
				this.doWait();
			break;

			case AnimationItemType.WaitForInteraction:
				this.doWaitForInteraction();
			break;

			case AnimationItemType.HighlightArea:
				this.doHighlightArea();
			break;

			case AnimationItemType.PlayAnimationQueue:
				this.doPlayAnimationQueue();
			break;

			case AnimationItemType.DropDownMapBases:
				this.doDropDownMapBases();
			break;

			case AnimationItemType.SetCanvasToOverlay:
				this.doSetCanvasToOverlay();
			break;

			case AnimationItemType.SetToSecondCamera:
				this.doSetToSecondCamera();
			break;

			case AnimationItemType.BeginLevel:
				this.doBeginLevel();
			break;

			case AnimationItemType.ActivateFrenzyPower:
				this.doActivateFrenzyPower();
			break;

			case AnimationItemType.SwitchUnlockedLocation:
				this.doSwitchUnlockedLocation();
			break;

			case AnimationItemType.PauseGame:
				this.doPauseGame();
			break;

			case AnimationItemType.StopAnimationQueue:
				this.doStopAnimationQueue();
			break;
			
			case AnimationItemType.GoToMapScreen:
				this.doGoToMapScreen();
			break;

			case AnimationItemType.StopCurrentActivePower:
				this.doStopCurrentActivePower();
				break;

			case AnimationItemType.GoToItemInQueue:
				this.doGoToItemInQueue();
				break;
		}
	}

	private void doGoToItemInQueue()
	{
		// The jump always goes through a queue reference, even when it points at the queue that
		// owns this item.
		if(this.playWhenFailed == null)
			throw new System.ApplicationException("need to set the queue for jumping. even if it is the same queue!");

		// Only records the target name. The queue performs the jump on its next Update, after this
		// item reports finished.
		this.playWhenFailed.goToItemInQueue(this.text);

		this.finished = true;
	}
	
	private void doStopCurrentActivePower()
	{
		// Always cancels the Frenzy power, whatever power is active.
		EventController.submitEvent(new CancelPowerEvent(PowerType.Frenzy, true));
		this.finished = true;
	}

	private void doStopAnimationQueue()
	{
		this.playWhenFailed.stopTutorial();
		this.finished = true;
	}

	private void doGoToMapScreen()
	{
		if(MainGameScreen.Instance == null || MainGameScreen.gameController == null)
			throw new System.ApplicationException("[AnimationQueue] GoToMapScreen can only be used while the game is active!");

		// The tutorial is recorded as played before the scene changes. The InkSplash transition is
		// used when that object exists; otherwise the scene loads directly.
		MainGameScreen.Instance.updateTutorialAlreadyPlayedTable();

		if(GameObject.Find ("InkSplash") != null)
		{
			GameObject.Find ("InkSplash").GetComponent<InkSplashEffect>().loadScene("MapScreen");
		}
		else
		{
			UnityEngine.Application.LoadLevel("MapScreen");
		}
		this.finished = true;
	}

	private void doPauseGame()
	{
		if(MainGameScreen.Instance == null || MainGameScreen.gameController == null)
			throw new System.ApplicationException("[AnimationQueue] PauseGame can only be used while the game is active!");

		// Sent straight to the game controller rather than through EventController; Pause maps to
		// true and Resume to false.
		MainGameScreen.gameController.onPauseGame(new PauseGameEvent(this.pauseStateWhat == PauseState.Pause, false));
		this.finished = true;
	}

	private void doSwitchUnlockedLocation()
	{
		// The location switch runs as a coroutine on MapScreen, and this item finishes without
		// waiting for it.
		MapScreen.Instance.StartCoroutine(MapScreen.Instance.switchToLocation(MapScreen.lastUnlockedLocation));
		this.finished = true;
	}

	private void doActivateFrenzyPower()
	{
		EventController.submitEvent(new ActivatePowerEvent(PowerType.Frenzy));
		this.finished = true;
	}

	private void doBeginLevel()
	{
		// Level numbers become zero-based indices, so 3 loads index 2. The result is stored in
		// MainGameScreen.currentLevel before the scene load.
		MainGameScreen.currentLevel = LevelManager.loadLevel(new LevelInfo(this.beginLevelLocation, this.beginLevelNumber-1));
		if(GameObject.Find ("InkSplash") != null)
		{
			GameObject.Find ("InkSplash").GetComponent<InkSplashEffect>().loadScene("MainGame");
		}
		else
		{
			UnityEngine.Application.LoadLevel("MainGame");
		}

	}

	private void doSetToSecondCamera()
	{
		GameObject good = GameObject.Find("MapScreen");

		if(good == null)
			throw new System.ApplicationException("doSetToSecondCamera() - Only applicable in MapScreen");


		// cam2 takes cam1's local pose before the swap, so the view does not jump.
		this.cam2.transform.localPosition = this.cam1.transform.localPosition;
		this.cam2.transform.localRotation = this.cam1.transform.localRotation;
		this.cam1.gameObject.SetActive(false);
		this.cam2.gameObject.SetActive(true);

		this.finished = true;
	}

	private void doDropDownMapBases()
	{
		GameObject good = GameObject.Find("MapScreen");

		if(good == null)
			throw new System.ApplicationException("doDropDownMapBases() - Only applicable in MapScreen");

		good.GetComponent<MapScreen>().showNodesCalledExternally();
		this.finished = true;
	}

	public void doSetCanvasToOverlay()
	{
		GameObject good = GameObject.Find("HUD");
		
		if(good == null)
			throw new System.ApplicationException("doSetCanvasToOverlay() - Only applicable in MapScreen");

		// Switches the HUD canvas to screen-space overlay.
		good.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

		this.finished = true;
	}

	public bool isFinished()
	{
		return this.finished;
	}

	/// <summary>
	/// Each listener callback forwards to its Internal counterpart.
	/// </summary>
	public void onUserInteractionRejected(UserInteractionRejectedEvent e)
	{
		this.onUserInteractionRejectedInternal(e);
	}
	public void onUserInteractionAccepted(UserInteractionAcceptedEvent e)
	{
		this.onUserInteractionAcceptedInternal(e);
	}
	public void onPowerActivated(PowerActivatedEvent e)
	{
		this.onPowerActivatedInternal(e);
	}
	public void onPowerCancelled(PowerCancelledEvent e)
	{
		this.onPowerCancelledInternal(e);
	}
	public void onAwaitingNextPowerPhase(AwaitingNextPowerPhaseEvent e)
	{
		this.onAwaitingNextPowerPhaseInternal(e);
	}
}

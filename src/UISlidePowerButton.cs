/*
 * Drives a slide power button through three phases. A touch while reset submits
 * ActivatePowerEvent. An AwaitingNextPowerPhaseEvent with "slide-choose" spawns a board selector
 * and enters Choosing: dragging moves the button and the selector, and releasing submits the
 * chosen area. "slide-slide" raises that area and enters Sliding: a touch on the board drags the
 * tiles, and releasing submits the slide amount. Cancel or finish events for this power type run
 * reset, which removes the selector, lowers a raised area and springs the button home.
 */
using System;
using UnityEngine;

public class UISlidePowerButton : MonoBehaviour, ITouchable, 
	PowerProgressChangedEventListener, GameStartedEventListener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, AwaitingNextPowerPhaseEventListener, InitialPowerPresentationEventListener {

	private enum SlidePhase {
		Resetted,
		Choosing,
		Sliding
	}
	
	public PowerType powerType;
	private Vector2 touchStartPos;
	
	public MyRect borders;
	public UIBoardSelector selectorPrefab;
	private UIBoardSelector currentlyActiveSelector;
	public UIProgressBar progressBar;
	
	/// <summary>
	/// Advanced only by the AwaitingNextPowerPhaseEvent actions and returned to Resetted by reset;
	/// every touch handler branches on it.
	/// </summary>
	private SlidePhase phase = SlidePhase.Resetted;
	private Area currentArea;
	private int moveBy;
	private Vector2 startDragPoint;
	/// <summary>
	/// Starts true, so reset does nothing until onGameStarted finds this power on the board.
	/// </summary>
	private bool isLockedThisGame = true;
	
	void Start() {
		EventController.register<PowerProgressChangedEvent>(this);
		EventController.register<GameStartedEvent>(this);
		EventController.register<PowerActivatedEvent>(this);
		EventController.register<PowerCancelledEvent>(this);
		EventController.register<PowerFinishedEvent>(this);
		EventController.register<AwaitingNextPowerPhaseEvent>(this);
		EventController.register<InitialPowerPresentationEvent>(this);
	}

	void OnDestroy(){
		EventController.unregisterAll(this);
	}
	
	public bool onTouchBegin(Vector2 pos) {
		if (MainGameScreen.gameState == MainGameScreen.UIGameState.LoadoutSelection) {
			MainGameScreen.Instance.onLoadoutClick(powerType);
			return true;
		}

		if (MainGameScreen.Instance.tutorialToPlay != null && MainGameScreen.Instance.tutorialToPlay.awaitingButtonPress()) {
			return false;
		}

		LeanTween.cancel(gameObject, true);

		touchStartPos = pos;
		
		if (phase == SlidePhase.Resetted) {
			EventController.submitEvent(new ActivatePowerEvent(powerType));
			return true;
		} else if (phase == SlidePhase.Sliding) {
			// In Sliding, a touch must land inside the board to start a drag; a miss cancels the
			// whole power.
			bool success = beginDragging(pos);
			if (success) {
				MainGameScreen.Instance.board.cancelAllTileRaisings(currentArea);
			} else {
				EventController.submitEvent(new CancelPowerEvent(powerType));
				return false;
			}
			return true;
		}
		return false;
	}
	
	public void onTouchMove(Vector2 pos) {
		Vector2 dif = pos - touchStartPos;
		dif = transformToWorldSpace(dif);
		if (phase == SlidePhase.Choosing) {
			Vector3 realPos;
			if (powerType == PowerType.SlideRow) {
				// Row selection moves the button along z by the inverted vertical drag, clamped to
				// moveMin..moveMax, and maps that offset to one of 8 rows.
				realPos = new Vector3(0, 0, Mathf.Max(Mathf.Min(- dif.y, borders.moveMax), borders.moveMin));
				currentlyActiveSelector.setNewPos(0, calcRowColumn(realPos.z, borders.moveMin, borders.moveMax, 8));
			} else {
				// Column selection moves along negative x, so the clamp runs from -moveMax to
				// -moveMin, and the offset is negated again before it is mapped to one of 8
				// columns.
				realPos = new Vector3(Mathf.Max(Mathf.Min(- dif.x, - borders.moveMin), - borders.moveMax), 0, 0);
				currentlyActiveSelector.setNewPos(calcRowColumn(- realPos.x, borders.moveMin, borders.moveMax, 8), 0);
			}
			transform.localPosition = realPos;
		} else if (phase == SlidePhase.Sliding) {
			if (powerType == PowerType.SlideColumn) {
				// Each move passes the full drag since touchStartPos, not an increment; the
				// returned amount overwrites moveBy every time.
				moveBy = MainGameScreen.Instance.board.moveTiles(currentArea, new Vector2(0, dif.y));
			} else if (powerType == PowerType.SlideRow) {
				moveBy = MainGameScreen.Instance.board.moveTiles(currentArea, new Vector2(dif.x, 0));
			}
		}
	}

	public void onTouchEnd() {
		if (phase == SlidePhase.Choosing) {
			currentArea = currentlyActiveSelector.getArea();
			EventController.submitEvent(new NextPowerPhaseEvent("areaChosen", currentArea));
		} else if (phase == SlidePhase.Sliding) {
			if (powerType == PowerType.SlideColumn) {
				// Column slides submit the negated move amount; row slides submit it unchanged.
				EventController.submitEvent(new NextPowerPhaseEvent("slideChosen", - moveBy));
			} else {
				EventController.submitEvent(new NextPowerPhaseEvent("slideChosen", moveBy));
			}
		}
	}

	public bool beginDragging(Vector2 screenPos) {
		// Returns false, leaving startDragPoint unchanged, when the ray misses the board or hits a
		// cell outside currentBoard's width and height.
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		Vector3 point;
		int hitRow;
		int hitCol;
		if (!MainGameScreen.Instance.board.RaycastForSpace(ray, out point, out hitRow, out hitCol)) {
			return false;
		}
		
		if (hitRow < 0) {
			return false;
		} else if (hitRow >= MainGameScreen.Instance.currentBoard.height) {
			return false;
		}
		
		if (hitCol < 0) {
			return false;
		} else if (hitCol >= MainGameScreen.Instance.currentBoard.width) {
			return false;
		}

		startDragPoint = point;
		return true;
	}

	private Vector2 transformToWorldSpace(Vector2 vec) {
		// Projects the button to the screen, offsets it there by the delta at the same depth, and
		// unprojects, giving the world-space displacement at the button's distance from the
		// camera.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);									// position as screen point
		Vector3 biggerPos = Camera.main.ScreenToWorldPoint(screenPos + new Vector3(vec.x, vec.y, 0));				// the bigger pos in world space
		
		return new Vector2(biggerPos.x - transform.position.x, biggerPos.y - transform.position.y);
	}
	
	/// <summary>
	/// Maps x within min..max to a bucket 0..size-1. With min 0, max 400 and size 8, x 130 gives
	/// floor(2.6) = 2, and x 400 gives 8, which is clamped to 7.
	/// </summary>
	private int calcRowColumn(float x, int min, int max, int size){
		int rc = (int)Mathf.Floor((x - min)/(max - min) * size);
		return (rc == size) ? size - 1 : rc;
	}

	public void onPowerProgressChanged(PowerProgressChangedEvent e) {
		if (e.type == powerType) {
			progressBar.setProgress(e.newProgress, 1.6f);
		}
	}

	public void onGameStarted(GameStartedEvent e) {
		// If the power is absent from this board, the button stays locked and its bar is shut off.
		// Otherwise the button is recentred, tinted by the power's gem type and unlocked.
		if (!e.currentBoard.getPowers().ContainsKey(powerType)) {
			isLockedThisGame = true;
			progressBar.shutoff();
			progressBar.updateColors();
		} else {
			transform.localPosition = new Vector3(0, 0, 0);
			progressBar.enableStatusLED();
			progressBar.color = MainGameScreen.Instance.frontendProperties.colorByGemType(powerType.gemType());
			progressBar.updateColors();
			gameObject.SetActive(true);
			isLockedThisGame = false;
		}
	}
	
	public void onPowerActivated(PowerActivatedEvent e) {
		if (e.type != powerType) return;
		
		if (powerType == PowerType.SlideColumn) {
			AudioManager.PlaySfx(AudioClips.SlideColBeingUsed);
		} else {
			AudioManager.PlaySfx(AudioClips.SlideRowBeingUsed);
		}
	}

	public void onPowerCancelled(PowerCancelledEvent e) {
		if (e.type != powerType) return;
		reset();
	}
	
	public void onPowerFinished(PowerFinishedEvent e) {
		if (e.type != powerType) return;
		reset();
	}
	
	private void reset(){
		if (isLockedThisGame) return; 
		
		if (currentlyActiveSelector != null) {
			currentlyActiveSelector.hideArrows(powerType);
			Destroy(currentlyActiveSelector.gameObject);
		}
		currentlyActiveSelector = null;  
		
		// Waits 0.75 seconds with a value tween, then springs the button back to its origin over 2
		// seconds and submits PowerCompletedAnimationsEvent.
		LeanTween.value(gameObject, 0f, 1f, .75f)
				 .setOnComplete(() => {
					 LeanTween.moveLocal(gameObject, Vector3.zero, 2).setEase(LeanTweenType.easeOutElastic);
					 EventController.submitEvent(new PowerCompletedAnimationsEvent());
				 });

		// Only a slide in progress has a raised area to drop back.
		if (currentArea != null && phase == SlidePhase.Sliding) {
			AudioManager.PlaySfx(AudioClips.TileDrop);
			MainGameScreen.Instance.board.lowerArea(currentArea);
		}
		if (powerType == PowerType.SlideColumn) {
			AudioManager.stop(AudioClips.SlideColBeingUsed);
		} else {
			AudioManager.stop(AudioClips.SlideRowBeingUsed);
		}
		currentArea = null;
		moveBy = 0;
		phase = SlidePhase.Resetted;
	}
	
	public void onAwaitingNextPowerPhase(AwaitingNextPowerPhaseEvent e) {
		if (e.type != powerType) return;
		if (e.action.Equals("slide-choose")) {
			currentlyActiveSelector = Instantiate<UIBoardSelector>(selectorPrefab).GetComponent<UIBoardSelector>();
			currentlyActiveSelector.transform.SetParent(transform.parent, false);
			currentlyActiveSelector.gameObject.FindChildByName("root").transform.position = Vector3.zero;
			if (powerType == PowerType.SlideColumn) {
				currentlyActiveSelector.setDimensions(0, 0, 1, 8);
			} else {
				currentlyActiveSelector.setDimensions(0, 0, 8, 1);
			}
			currentlyActiveSelector.activate();
			
			currentlyActiveSelector.gameObject.SetActive(true);
			phase = SlidePhase.Choosing;
			currentArea = null;
			
			MainGameScreen.Instance.setActiveInput(this);
		} else if (e.action.Equals("slide-slide")) {
			Vector3 pos = transform.localPosition;
			Vector3 destPos = new Vector3(0, 0, 0);
			if (powerType == PowerType.SlideColumn) {
				destPos.x = (float)currentlyActiveSelector.posX / MainGameScreen.Instance.currentBoard.width * 1340f - 670f;
			} else if (powerType == PowerType.SlideRow) {
				destPos.z = (float)currentlyActiveSelector.posY / MainGameScreen.Instance.currentBoard.height * 700f - 350f;
			}
			
			AudioManager.PlaySfx(AudioClips.TileLift);
			// Lifts the area chosen in Choosing; reset lowers it again if the power ends while
			// Sliding.
			MainGameScreen.Instance.board.raiseArea(currentArea);
			currentlyActiveSelector.showArrows(powerType);
			phase = SlidePhase.Sliding;
			MainGameScreen.Instance.setActiveInput(this);
		} else {
			// Any other action returns the phase to Resetted but leaves the selector in place.
			phase = SlidePhase.Resetted;
		}
	}

	public void onInitialPowerPresentation(InitialPowerPresentationEvent e) {
		if (e.type != powerType) return;

		progressBar.initialLoadoutShow();
	}
}

/*
 * Shows the slide puzzle power as an on/off switch. A touch submits ActivatePowerEvent while reset
 * and CancelPowerEvent otherwise. The switch turns on only when PowerActivatedEvent arrives, and
 * it turns off only through reset, which both cancel and finish events reach. The progress bar
 * follows progress events and is set up on game start from the board's power list.
 */
using UnityEngine;

public class UISlidePuzzleSwitch : MonoBehaviour, ITouchable, 
	PowerProgressChangedEventListener, GameStartedEventListener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, InitialPowerPresentationEventListener {

	private enum SPPhase {
		Resetted,
		Puzzling
	}

	/// <summary>
	/// Set to Puzzling only by onPowerActivated and back to Resetted by reset; onTouchBegin reads
	/// it to choose between activating and cancelling.
	/// </summary>
	private SPPhase phase = SPPhase.Resetted;
	public UIProgressBar progressBar;
	public Animator switchAnim;

	void Start() {
		EventController.register<GameStartedEvent>(this);
		EventController.register<PowerProgressChangedEvent>(this);
		EventController.register<PowerActivatedEvent>(this);
		EventController.register<PowerCancelledEvent>(this);
		EventController.register<PowerFinishedEvent>(this);
		EventController.register<InitialPowerPresentationEvent>(this);
	}

	void OnDestroy(){
		EventController.unregisterAll(this);
	}

	public void onGameStarted(GameStartedEvent e) {
		if (!e.currentBoard.getPowers().ContainsKey(PowerType.SlidePuzzle)) {
			progressBar.shutoff();
		} else {
			progressBar.enableStatusLED();
			// The bar takes the colour of the gem type assigned to the slide puzzle power on this
			// board.
			progressBar.color = MainGameScreen.Instance.frontendProperties.colorByGemType(e.currentBoard.getPowers()[PowerType.SlidePuzzle].assignedGemType);
			progressBar.updateColors();
		}
	}
	
	public void onPowerProgressChanged(PowerProgressChangedEvent e) {
		if (e.type == PowerType.SlidePuzzle) {
			progressBar.setProgress(e.newProgress, 1.6f);
		}
	}

	public bool onTouchBegin(Vector2 pos) {
		// During loadout selection the click is reported, and handling then continues to the
		// tutorial check and the toggle below.
		if (MainGameScreen.gameState == MainGameScreen.UIGameState.LoadoutSelection) {
			MainGameScreen.Instance.onLoadoutClick(PowerType.SlidePuzzle);
		}

		if (MainGameScreen.Instance.tutorialToPlay != null && MainGameScreen.Instance.tutorialToPlay.awaitingButtonPress()) {
			return false;
		}

		if (phase == SPPhase.Resetted) {
			EventController.submitEvent(new ActivatePowerEvent(PowerType.SlidePuzzle));
		} else {
			// can cancel power at any time
			EventController.submitEvent(new CancelPowerEvent(PowerType.SlidePuzzle));
		}
		return true;
	}
	
	/// <summary>
	/// The switch needs no dragging, so move and end are ignored.
	/// </summary>
	public void onTouchMove(Vector2 pos) {
	}
	
	public void onTouchEnd() {
	}

	public void onPowerActivated(PowerActivatedEvent e) {
		if (e.type != PowerType.SlidePuzzle) return;

		phase = SPPhase.Puzzling;
		switchAnim.SetBool("isSwitchTurnedOn", true);
		AudioManager.PlaySfx(AudioClips.SwitchOn);
		AudioManager.PlaySfx(AudioClips.SwitchBeingUsed);
	}
	
	public void onPowerCancelled(PowerCancelledEvent e) {
		if (e.type != PowerType.SlidePuzzle) return;
		reset();
	}
	
	public void onPowerFinished(PowerFinishedEvent e) {
		if (e.type != PowerType.SlidePuzzle) return;
		// Finishing plays its own sound first; cancelling goes straight to reset.
		AudioManager.PlaySfx(AudioClips.BlockerSwapped);
		reset();
	}

	private void reset(){
		AudioManager.stop(AudioClips.SwitchBeingUsed);
		phase = SPPhase.Resetted;
		switchAnim.SetBool("isSwitchTurnedOn", false);
		// The SwitchOn clip is reused when the switch turns off.
		AudioManager.PlaySfx(AudioClips.SwitchOn);
		EventController.submitEvent(new PowerCompletedAnimationsEvent());
	}

	public void onInitialPowerPresentation(InitialPowerPresentationEvent e) {
		if (e.type != PowerType.SlidePuzzle) return;
		
		progressBar.initialLoadoutShow();
	}

}

/*
 * Shows or hides the hammer button's parts depending on whether the level's board has a Hammer
 * power, and passes Hammer progress to its progress bar. It registers for eight event types in
 * Start and unregisters them all in OnDestroy. Activation starts the hammer sound, and cancel or
 * finish stops it. Win, loss and next-power-phase events are received but do nothing.
 */
using UnityEngine;

public class UIHammerButton : MonoBehaviour, GameStartedEventListener, GameWonEventListener, GameLostEventListener, PowerActivatedEventListener, PowerProgressChangedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, AwaitingNextPowerPhaseEventListener
{
	public UIProgressBar progressBar;
	public GameObject[] thingsToHideWhenPowerNotAvailableInLevel;
	
	void Start ()
	{
		EventController.register<GameStartedEvent>(this);
		EventController.register<GameWonEvent>(this);
		EventController.register<GameLostEvent>(this);
		EventController.register<PowerActivatedEvent>(this);
		EventController.register<PowerCancelledEvent>(this);
		EventController.register<PowerFinishedEvent>(this);
		EventController.register<PowerProgressChangedEvent>(this);
		EventController.register<AwaitingNextPowerPhaseEvent>(this);
	}
	
	void OnDestroy()
	{
		EventController.unregisterAll(this);	
	}

	public void onGameStarted (GameStartedEvent e)
	{
		if ( e.currentBoard.getPowers().ContainsKey(PowerType.Hammer)) {
			// The colour is looked up from the gem type the board assigns to the Hammer power.
			var color = MainGameScreen.Instance.frontendProperties.colorByGemType(e.currentBoard.getPowers()[PowerType.Hammer].assignedGemType);
			enable(color);
		} else {
			disable();
		}
	}
	
	public void onGameWon (GameWonEvent e)
	{
	}
	
	public void onGameLost (GameLostEvent e)
	{
	}
	
	public void onPowerActivated (PowerActivatedEvent e)
	{
		if (PowerType.Hammer != e.type) {
			return;
		}
		AudioManager.PlaySfx (AudioClips.HammerBeingUsed);
	}
	
	public void onPowerCancelled (PowerCancelledEvent e)
	{
		if (PowerType.Hammer != e.type) {
			return;
		}
		AudioManager.stop (AudioClips.HammerBeingUsed);
	}
	
	public void onPowerFinished (PowerFinishedEvent e)
	{
		if (PowerType.Hammer != e.type) {
			return;
		}
		AudioManager.stop (AudioClips.HammerBeingUsed);
	}
	
	public void onPowerProgressChanged (PowerProgressChangedEvent e)
	{
        if (PowerType.Hammer == e.type)
		    progressBar.setProgress (e.newProgress, 1.6f);
	}
	
	public void onAwaitingNextPowerPhase (AwaitingNextPowerPhaseEvent e)
	{
	}
	
	void enable (Color color)
	{
		if (null != thingsToHideWhenPowerNotAvailableInLevel) {
			foreach (GameObject obj in thingsToHideWhenPowerNotAvailableInLevel) {
				// Every listed object is shown except one named "AssignedGemEffect", which is kept
				// hidden even when the power is present.
				obj.SetActive(obj.name != "AssignedGemEffect");
			}
		}
	}
	
	void disable ()
	{
		// A null array is tolerated; otherwise every listed object is hidden.
		if (null != thingsToHideWhenPowerNotAvailableInLevel) {
			foreach (GameObject obj in thingsToHideWhenPowerNotAvailableInLevel) {
				obj.SetActive(false);
			}
		}
	}
}

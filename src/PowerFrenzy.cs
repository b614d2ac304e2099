using UnityEngine;



/*
 * When frenzy is actived it will unlock the swapping on the board, so that the user can instantly
 * start to move to swap the gems. When the frenzy power runs out, the board requires a match
 * to swap again.
 */

/// <summary>
/// Swapping stays open for the whole duration instead of requiring a match first.
/// </summary>
public class PowerFrenzy : TimeLimitedPower {

	public PowerFrenzy(Power power, Upgrade[] upgrades) 
		: base(PowerType.Frenzy, power.assignedGemType, power.initialGemsNeeded, power.incrementalGemsValue, power.amount, power.parameter, upgrades) {
	}
	
	public override bool allowSwap {
		get { return true; }
	}
	
	public void Start () {	}
	
	public override void onFinish () {
		// Restores the match-before-swap rule before the base reset runs.
		GameController.instance.currentBoard.mustMatchToSwap = true;
		base.onFinish ();
	}
	
	protected override AwaitingNextPowerPhaseEvent onActivateInternal() {
		base.onActivateInternal();
		GameController.instance.currentBoard.mustMatchToSwap = false;
		// A pending phase is returned so the controller waits for a next-phase signal.
		return new AwaitingNextPowerPhaseEvent(this.type, "dummyaction");
	}
	
	protected override AwaitingNextPowerPhaseEvent onNextPhaseInternal(NextPowerPhaseEvent e) {
		return base.onNextPhaseInternal(e);
	}
}

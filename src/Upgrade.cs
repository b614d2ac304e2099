using UnityEngine;

/*
 * The abstract class representing an upgrade. An upgrade can be used to change various mechanics of the game/cascade.
 */
public abstract class Upgrade {
	/// <summary>
	/// The owning power, which the subclasses read and change.
	/// </summary>
	public PowerBase power = null;

    public abstract void onInitialize();

    public abstract void onMatch(MatchEvent e);

    public abstract void onNextPowerPhase(Board board, NextPowerPhaseEvent e);
    
    public abstract void onActionOnGem (Gem affectedGem);

    public abstract void onNextPowerPhase ();

    public abstract void onPowerFinished ();
}

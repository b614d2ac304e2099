/*
 * Lowers the lock level of one tile after a power phase. A caged tile is demoted step by step, the
 * change is announced as a TileStateChangedEvent, and the power that owns this upgrade is marked
 * as used.
 */
using UnityEngine;

public class LockBreakerUpgrade : Upgrade {
    private int amountOfLocksToBreak;

    public LockBreakerUpgrade (int amount) {
        this.amountOfLocksToBreak = amount;
    }

    public override void onInitialize ()
    {
    }

    public override void onMatch (MatchEvent e)
    {
    }
	
	public override void onNextPowerPhase (Board board, NextPowerPhaseEvent e)
	{
		// The tile is looked up at the event's row and column; if there is no tile there, there is
		// nothing to break.
		Tile tile = board.getTile(e.row, e.column);
		
		if (tile == null)
			return;
		
        TileState oldState = tile.state;
		if (oldState == TileState.Caged || oldState == TileState.Caged2 || oldState == TileState.Caged3)
		{
			// Each pass applies one DemotesTo step, so the amount is only a cap on steps. Reaching
			// Empty stops early, which is why a large amount such as 999 breaks every level.
			for (int i = 0; i < amountOfLocksToBreak; i++) {
				tile.state = tile.state.DemotesTo ();
				
				if (tile.state == TileState.Empty)
					break;
			}
		}
		
        // The state saved before the loop is compared here. No event fires and wasUsed stays
        // untouched for uncaged tiles, or when no step changed anything.
        if (oldState != tile.state) {
            EventController.submitEvent (new TileStateChangedEvent (tile.row, tile.column, tile.state, oldState));
            if (power != null) {
                power.wasUsed = true;
            }
        }
	}

    public override void onActionOnGem (Gem affectedGem) {
    }

    public override void onNextPowerPhase () {
    }

    public override void onPowerFinished(){
    }
}

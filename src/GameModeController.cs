using UnityEngine;


public class GameModeController : Listener {
	

	public GameModeController(StarController sc) {
		this.starController = sc;
    }

	public StarController starController { get; private set; }

	// called when game mode is switched
	virtual public void onDestroy() {
		// The star controller is unregistered as well, so a new mode does not keep the old one's
		// listeners.
		EventController.unregisterAll(starController);
		EventController.unregisterAll(this);
	}

	virtual public bool allowsPendingGemType(GemType pendingType, BoardPosition position) {
		return true;
	}

	/// Spawns a new gem at a given position and returns the action describing its creation.
	virtual public GemAction spawnNewGem(BoardSpace space, Level currentLevel, Board board) {	
 		space.gem = new Gem(space);
 		// -1 is the row above the board, where new gems come from.
 		space.gem.type = BoardFillUtility.findAppropriateGemType(board, currentLevel, -1, space.column);

		// Submitted before the action is returned, so listeners learn of the pending animation
		// first.
		EventController.submitEvent(new AwaitingAnimationCompletedEvent(space.position));
		
		GemAction act = new GemAction(GemAction.GemActionType.Created);
		act.setSourcePos(-1, space.column);
		act.setTargetPos(space.row,space.column);
		act.createType = space.gem.type;
		return act;
	}

	/// Determines whether the game is lost.
    /// @param looseCause returns the cause of why the game is lost this frame
	virtual public bool IsGameLost (out LooseCause looseCause)
    {
        // The out parameter has to be set even though the base mode never loses.
        looseCause = LooseCause.BrokenBoard;
		return false;
	}
	
	/// Determines whether the game is won
	virtual public bool IsGameWon () {
		return false;
	}

	/// <summary>
	/// By default the clock shows elapsed time.
	/// </summary>
	virtual public float GetAnalogClockValue () {
		return GameController.instance.timeElapsed;
	}
}

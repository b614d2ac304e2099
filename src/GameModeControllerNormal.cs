using UnityEngine;

public class GameModeControllerNormal : GameModeController {

    /// <summary>
    /// Normal mode uses time-based stars; subclasses may pass another star controller.
    /// </summary>
    public GameModeControllerNormal() : base(new TimeBasedStarController(GameController.instance)) {}

	public GameModeControllerNormal(StarController sc) : base(sc) {}

	/// Determines whether the game is lost. Normal mode checks if there are no matches left.
	public override bool IsGameLost (out LooseCause looseCause) {
        looseCause = LooseCause.BrokenBoard;
        // Lost only when no potential match, no usable power and no special gem remains.
        return !GameController.instance.checkPotentialMatches()
			&& !GameController.instance.checkPowerLevels()
				&& !GameController.instance.checkSpecialGems();
		

	}
	
	/// Determines whether the game is won
	public override bool IsGameWon () {
		// Won when every tile is cleared, or when m_ForceWin is set.
		return GameController.instance.currentBoard.areAllTilesCleared() || GameController.instance.m_ForceWin;
	}

}

using UnityEngine;

/**
 * basically a copy from GameModeControllerNormal, but lost if moves run out.
 **/
public class GameModeControllerMoveLimited : GameModeControllerNormal {

	public GameModeControllerMoveLimited() : base(new MoveBasedStarController(GameController.instance)){}

	/// Determines whether the game is lost. Lost when the moves run out, otherwise as in normal mode.
	public override bool IsGameLost (out LooseCause looseCause) {
		// Set up front, then overwritten by the base call when the move limit is not reached.
		looseCause = LooseCause.MovesOut;
		// Animations must finish first, so a final move that cascades into a win is not counted as
		// a loss.
		if(!GameController.instance.isAnimationPending() &&
		   GameController.instance.numMoves >= GameController.instance.currentLevel.maximumAllowedMoves) {
			return true;
		}

		return base.IsGameLost (out looseCause);
	}
	
	/// Determines whether the game is won
	public override bool IsGameWon () {
		return base.IsGameWon ();
	}

	public override float GetAnalogClockValue () {
		// Shows the remaining moves, clamped to zero.
		return Mathf.Ceil(Mathf.Max(0, GameController.instance.currentLevel.maximumAllowedMoves-GameController.instance.numMoves));
	}
	
}

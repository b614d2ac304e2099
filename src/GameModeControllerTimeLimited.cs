/*
 * Decides win and loss for the time-limited mode by counting matches against the level's star1
 * threshold. The constructor hands the base a NumMatchBasedStarController and subscribes this
 * object to MatchEvent, so onMatch raises amountMatches once per reported match. The star
 * controller keeps its own separate counter. Both checks end the game in one of two ways: the
 * clock has run out and no animation is pending, or the board has no moves, powers or special gems
 * left.
 */
using UnityEngine;

public class GameModeControllerTimeLimited : GameModeController, Listener, MatchEventListener
{

    public int amountMatches = 0;

    public GameModeControllerTimeLimited() : base(new NumMatchBasedStarController(GameController.instance)) {
        EventController.register<MatchEvent>(this);
    }

    /// <summary>
    /// Called by the event system for every MatchEvent after the constructor has registered this
    /// instance.
    /// </summary>
    public void onMatch(MatchEvent e) {
        amountMatches++;
    }

	/// <summary>
	/// looseCause is set on every call, even when the method returns false. It is TimeOut whenever
	/// the clock has reached the limit and BrokenBoard otherwise, which covers the no-moves case.
	/// </summary>
	public override bool IsGameLost(out LooseCause looseCause)
	{
		GameController gc = GameController.instance;
		
		
		if (gc.timeElapsed >= gc.currentLevel.maximumTimeToFinish)
		{
			looseCause = LooseCause.TimeOut;
		}
		else
		{
			looseCause = LooseCause.BrokenBoard;
		}
		
		// Example: star1 = 300 and amountMatches = 250. Once time is up and no animation is
		// pending, the game is lost by TimeOut. A board with no moves left ends it at once,
		// without waiting for animations.
		return ( 
		        (!gc.isAnimationPending() && 
		         gc.timeElapsed >= gc.currentLevel.maximumTimeToFinish && 
		         gc.currentLevel.star1 > amountMatches) ||
		        (gc.currentLevel.star1 > amountMatches && noMoreMovesLeft()) 
		        );
	}
    
	public override bool IsGameWon()
	{
		GameController gc = GameController.instance;

        // Mirrors IsGameLost with the comparison flipped to star1 <= amountMatches. m_ForceWin
        // wins regardless of time or matches.
        return ( (!gc.isAnimationPending() &&
		         gc.timeElapsed >= gc.currentLevel.maximumTimeToFinish && 
		         gc.currentLevel.star1 <= amountMatches) ||
		        (gc.currentLevel.star1 <= amountMatches && noMoreMovesLeft()) ||
                GameController.instance.m_ForceWin );
	}

	/// <summary>
	/// True only when no potential match, no usable power and no special gem is found.
	/// </summary>
	private bool noMoreMovesLeft() {
		return !GameController.instance.checkPotentialMatches() &&
			!GameController.instance.checkPowerLevels() &&
			!GameController.instance.checkSpecialGems();
	}

	public override float GetAnalogClockValue()
	{
		// Gives the remaining whole seconds, rounded up and never below zero; e.g. a 60 s limit
		// with 58.3 s elapsed gives ceil(1.7) = 2.
		return Mathf.Ceil(Mathf.Max(0, GameController.instance.currentLevel.maximumTimeToFinish - GameController.instance.timeElapsed));
	}

}

/*
 * Awards stars by moves used. The player starts with three stars and loses one each time
 * gc.numMoves reaches star3, then star2, then star1. Star marker positions and the meter are
 * fractions of maximumAllowedMoves, and the meter goes down as moves are spent. initialize must
 * run before onUpdate so that currentStars starts at 3.
 */
using UnityEngine;

public class MoveBasedStarController : Listener, StarController {

	private GameController gc;
	private Player playerReference;
	private int star1Value, star2Value, star3Value;
	private bool isTutorialLevel;
	private float maxValue;
	private float oldStarMeterValue = 1f;

	public MoveBasedStarController(GameController gc)
	{
		this.gc = gc;
		playerReference = GameController.player;
		this.isTutorialLevel = gc.currentLevel.isTutorialLevel;
		this.maxValue = gc.currentLevel.maximumAllowedMoves;
		this.star1Value = gc.currentLevel.star1;
		this.star2Value = gc.currentLevel.star2;
		this.star3Value = gc.currentLevel.star3;
		
	}
	
	public static float calculateStarPosition(int value, float maxValue)
	{
		// Example: maxValue 20 and value 5 give (20 - 5) / 20 = 0.75, measured from the full end.
		return (maxValue - value) / maxValue;
	}
	
	public void initialize()
	{
		playerReference.currentStars = 3;
		float pos1 = calculateStarPosition(star1Value, maxValue);
		float pos2 = calculateStarPosition(star2Value, maxValue);
		float pos3 = calculateStarPosition(star3Value, maxValue);
		
		bool shouldAnimate = !isTutorialLevel;
		
		EventController.submitEvent(new StarPositionUpdateEvent(0, pos1, shouldAnimate));
		EventController.submitEvent(new StarPositionUpdateEvent(1, pos2, shouldAnimate));
		EventController.submitEvent(new StarPositionUpdateEvent(2, pos3, shouldAnimate));
		// In tutorials the meter starts at 0 without animation.
		EventController.submitEvent(new StarMeterUpdateEvent(shouldAnimate ? 1f : 0f, 0));
	}
	
	public void onUpdate()
	{
		checkStarEarned();
		checkStarMeterUpdate();
	}
	
	private void checkStarEarned()
	{
		// currentStars selects which threshold applies, so at most one star is lost per call;
		// moves jumping past two thresholds cost the second star on the next update.
		if ( (gc.numMoves >= star3Value && playerReference.currentStars == 3) ||
		    (gc.numMoves >= star2Value && playerReference.currentStars == 2) ||
		    (gc.numMoves >= star1Value && playerReference.currentStars == 1) ) 
		{
			playerReference.currentStars--;
			if (!isTutorialLevel) EventController.submitEvent(new StarLostEvent(playerReference.currentStars));
		}
	}
	
	private void checkStarMeterUpdate()
	{
		// The cast forces float division; 5 moves of 20 give 1 - 0.25 = 0.75.
		float value = 1 - (float) gc.numMoves/maxValue;
		// The previous value is sent along so that listeners can animate from it.
		EventController.submitEvent(new StarMeterUpdateEvent(value, oldStarMeterValue));
		oldStarMeterValue = value;
	}
}

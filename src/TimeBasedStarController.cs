/*
 * Awards stars by elapsed time. The player starts with three stars and loses one each time
 * gc.timeElapsed reaches star3, then star2, then star1. Star positions and the meter are measured
 * against star1, the last and largest threshold. initialize must run before onUpdate so that
 * currentStars starts at 3.
 */
using UnityEngine;

public class TimeBasedStarController : Listener, StarController {
	
	private GameController gc;
	private Player playerReference;
	private int star1Value, star2Value, star3Value;
	private bool isTutorialLevel;
	private float oldStarMeterValue = 1f;
	
	public TimeBasedStarController(GameController gc)
	{
		this.gc = gc;
		playerReference = GameController.player;
		this.isTutorialLevel = gc.currentLevel.isTutorialLevel;
		this.star1Value = gc.currentLevel.star1;
		this.star2Value = gc.currentLevel.star2;
		this.star3Value = gc.currentLevel.star3;
	}
	
	public static float calculateStarPosition(int value, float maxValue)
	{
		return (maxValue - value) / maxValue;
	}
	
	public void initialize()
	{
		playerReference.currentStars = 3;
		// star1 maps to 0. With star1 300 and star3 90, star3 sits at (300 - 90) / 300 = 0.7.
		float pos1 = calculateStarPosition(star1Value, star1Value);
		float pos2 = calculateStarPosition(star2Value, star1Value);
		float pos3 = calculateStarPosition(star3Value, star1Value);
		
		bool shouldAnimate = !isTutorialLevel;
		EventController.submitEvent(new StarPositionUpdateEvent(0, pos1, shouldAnimate));
		EventController.submitEvent(new StarPositionUpdateEvent(1, pos2, shouldAnimate));
		EventController.submitEvent(new StarPositionUpdateEvent(2, pos3, shouldAnimate));
		EventController.submitEvent(new StarMeterUpdateEvent(shouldAnimate ? 1f : 0f, 0));
	}
	
	public void onUpdate()
	{
		checkStarLost();
		checkStarMeterUpdate();
	}
	
	private void checkStarLost()
	{
		// currentStars selects which threshold applies, so at most one star is lost per onUpdate
		// call.
		if ( (gc.timeElapsed >= star3Value && playerReference.currentStars == 3) ||
		    (gc.timeElapsed >= star2Value && playerReference.currentStars == 2) ||
		    (gc.timeElapsed >= star1Value && playerReference.currentStars == 1) ) 
		{
			playerReference.currentStars--;
			if (!isTutorialLevel) EventController.submitEvent(new StarLostEvent(playerReference.currentStars));
		}
	}
	
	private void checkStarMeterUpdate()
	{
		// The meter is 1 minus elapsed time over star1 and is not clamped; the previous value is
		// sent for animation.
		float value = 1 - gc.timeElapsed/star1Value;
		EventController.submitEvent(new StarMeterUpdateEvent(value, oldStarMeterValue));
		oldStarMeterValue = value;
	}
}

/*
 * Awards stars by number of matches. The player starts at zero and gains one star as the count
 * reaches star1, then star2, then star3. Star positions and the meter are fractions of star3. The
 * match count only grows after initialize has registered for MatchEvent, so matches reported
 * before that are not counted.
 */
using UnityEngine;

public class NumMatchBasedStarController : Listener, MatchEventListener, StarController {
	
	private GameController gc;
	private Player playerReference;
	private int star1Value, star2Value, star3Value;
	private bool isTutorialLevel;
	private int numMatches;
	private float oldStarMeterValue = 1f;
	
	public NumMatchBasedStarController(GameController gc)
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
		// Example: star1 100 and star3 300 give 100 / 300 ≈ 0.33.
		return ((float) value / maxValue);
	}
	
	public void initialize()
	{
		playerReference.currentStars = 0;
		float pos1 = calculateStarPosition(star1Value, star3Value);
		float pos2 = calculateStarPosition(star2Value, star3Value);
		float pos3 = calculateStarPosition(star3Value, star3Value);
		
		bool shouldAnimate = false;
		
		EventController.submitEvent(new StarPositionUpdateEvent(0, pos1, shouldAnimate));
		EventController.submitEvent(new StarPositionUpdateEvent(1, pos2, shouldAnimate));
		EventController.submitEvent(new StarPositionUpdateEvent(2, pos3, shouldAnimate));
		EventController.submitEvent(new StarMeterUpdateEvent(0f, 0));
		// Registration happens here, not in the constructor, so matches before initialize are not
		// counted.
		EventController.register<MatchEvent>(this);
	}
	
	public void onUpdate()
	{
		checkStarEarned();
		checkStarMeterUpdate();
	}
	
	private void checkStarEarned()
	{
		// Only the threshold for the next star is tested, so at most one star is earned per
		// onUpdate call.
		if ( (numMatches >= star3Value && playerReference.currentStars == 2) ||
		    (numMatches >= star2Value && playerReference.currentStars == 1) ||
		    (numMatches >= star1Value && playerReference.currentStars == 0) ) 
		{
			playerReference.currentStars++;
			if (!isTutorialLevel) EventController.submitEvent(new StarEarnedEvent(playerReference.currentStars));
		}
	}
	
	private void checkStarMeterUpdate()
	{
        // Not clamped: once numMatches passes star3 the meter value goes above 1.
        float value = (float)numMatches / (float)star3Value;

		EventController.submitEvent(new StarMeterUpdateEvent(value, oldStarMeterValue));
		oldStarMeterValue = value;
	}
	
	public void onMatch(MatchEvent e)
	{
		numMatches++;
	}
}

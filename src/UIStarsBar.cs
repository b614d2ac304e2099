/*
 * Drives the in-game star bar from events that Start registers for and OnDestroy unregisters.
 * Earning or losing a star switches star objects and plays sounds. Meter updates set the progress
 * bar, and position updates place each star along the meter. In time-limited levels, time updates
 * play a countdown warning once per instance.
 */
using UnityEngine;

public class UIStarsBar : MonoBehaviour, Listener, GameTimeUpdatedEventListener, StarEarnedEventListener, StarLostEventListener, StarMeterUpdateEventListener, StarPositionUpdateEventListener
{
	public GameObject[] stars;
	public UIProgressBar starMeter;
	public Transform leftMeterPos;
	public Transform rightMeterPos;

	private bool isTimeBased;
	private int star1PointsNeeded;
	private int star2PointsNeeded;
	private int star3PointsNeeded;

	private int currentStars = -1;
	private float nextTime;
	private float oldTime;
	bool countdownWarningAlreadyPlayed;



	private void Start()
	{
		isTimeBased = MainGameScreen.Instance.gamePlayProperties.starCalculation == GamePlayProperties.StarCalculation.TimeBased;

		EventController.register<StarLostEvent>( this );
		EventController.register<StarEarnedEvent>( this );
		EventController.register<StarMeterUpdateEvent>( this );
		EventController.register<StarPositionUpdateEvent>( this );
		EventController.register<GameTimeUpdatedEvent>( this );
	}


	private void OnDestroy()
	{
		EventController.unregisterAll( this );
	}


	public void onStarEarned( StarEarnedEvent e )
	{
		// newStarCount is 1-based, so a count of 2 activates stars[1].
		stars[e.newStarCount - 1].SetActive( true );
		AudioManager.PlaySfx( AudioClips.StarGained );
	}



	public void onStarLost( StarLostEvent e )
	{
		AudioManager.PlaySfx( AudioClips.StarLost );

		// Stars below the new count stay on, and the star at the index equal to the count is the
		// one just lost, so it gets the break effect. For example, with a count of 1 and 3 stars,
		// star 0 is on, stars 1 and 2 are off, and the effect plays at star 1.
		currentStars = e.currentStarCount;
		for( int i = 0; i < stars.Length; ++i )
		{
			if( i < currentStars )
				stars[i].SetActive( true );
			else
				stars[i].SetActive( false );


			if( currentStars == i  )
			{
				VFXSystem.createEffect( VFXEffects.TileLockBreak.prefab, stars[i].transform.position );
			}
		}

		// Keeps the previous threshold. The new threshold depends on the remaining count, and is
		// -1 for any count other than 2 or 1.
		oldTime =nextTime;

		if( e.currentStarCount == 2 )
		{
			nextTime = star2PointsNeeded;
		}
		else if( e.currentStarCount == 1 )
		{
			nextTime = star1PointsNeeded;
		}
		else
		{
			nextTime = -1;
		}


	}


	public void onGameTimeUpdated( GameTimeUpdatedEvent e )
	{
		if( MainGameScreen.currentLevel == null || MainGameScreen.currentLevel.gameMode != GameModes.TimeLimited || countdownWarningAlreadyPlayed )
			return;

		// The warning plays for any nonzero timeElapsed up to 10. It is recorded so it can resume
		// after the game is unpaused, and the flag stops it from repeating.
		if( e.timeElapsed > 10 || e.timeElapsed == 0 )
			return;

		AudioManager.PlaySfx( AudioClips.TimeWarningCountdown );
		MainGameScreen.audioToContinueAfterResumeGame = AudioClips.TimeWarningCountdown;
		countdownWarningAlreadyPlayed = true;
	}


	public void onStarMeterUpdate( StarMeterUpdateEvent e )
	{
		// Skipped in tutorials and when there is no current level.
		if( MainGameScreen.currentLevel != null && MainGameScreen.currentLevel.gameMode != GameModes.Tutorial )
			starMeter.setProgress( e.newValue );
	}


	public void onStarPositionUpdate( StarPositionUpdateEvent e )
	{
		// A starNo outside the array is ignored. positionX is a lerp fraction between the two
		// anchors: 0 is left, 1 is right and 0.5 is the midpoint. The star's parent is moved, not
		// the star itself.
		if( e.starNo >= stars.Length )
			return;

		stars[e.starNo].SetActive( e.isActiveInitial );
		stars[e.starNo].transform.parent.position = Vector3.Lerp( leftMeterPos.position, rightMeterPos.position, e.positionX );
	}
}

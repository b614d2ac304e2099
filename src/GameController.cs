/*
 * Runs one match-three game session. It receives gameplay events from EventController, keeps the
 * board, the active power and the clocks, and submits result events back. onStartGame or
 * onPreGameStart builds a fresh 8 by 8 board and resets session state. After that the host calls
 * update once per frame: it alternates between letting gems fall and resolving matches, judges win
 * and loss once no matches remain, and advances the clock. Powers pass through onActivatePower,
 * onNextPowerPhase and onPowerFinished using currentActivePower as their single shared slot.
 * Animation events gate falling and matching through pendingAnimations.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class GameController : Listener, AchievementUnlockedEventListener, ActivatePowerEventListener, AnimationCompletedEventListener, AwaitingAnimationCompletedEventListener, CancelPowerEventListener, CascadeEndedEventListener, CascadeStartedEventListener, NextPowerPhaseEventListener, PauseGameEventListener, PowerCompletedAnimationsEventListener, PowerFinishedEventListener, PreGameStartEventListener, RestartGameEventListener, StartGameEventListener, StartRestrictedInteractionEventListener, TrySwapGemEventListener {

	/// <summary>
	/// When null, resetGame treats all three Cascadia bonuses as not bought and unlockStoreItems
	/// does nothing.
	/// </summary>
	public static Store store = null;
	/// <summary>
	/// Shared across sessions: resetGame zeroes its points and sets its starting stars, and winGame
	/// adds rewards to its wallet.
	/// </summary>
	public static Player player = new Player();
	/// <summary>
	/// Set by the constructor to the latest controller; executeMatches and tryToDropSpecialGem read
	/// the properties and the freeze cooldown through it.
	/// </summary>
	public static GameController instance = null;
	
	/// <summary>
	/// Game seconds counted by update. The count slows or stops while a time freeze runs, and it is
	/// compared with the level's time limit and star thresholds.
	/// </summary>
	public float timeElapsed { get; private set; }
	public Level currentLevel { get; private set; }
	public int numMoves { get; private set; }
	public int numKeysUsed { get; private set; }
	public GamePlayProperties gamePlayProperties { get; private set; }
	public GameModeController gameModeController { get; private set; }
	
	public Board currentBoard;
	
	/// <summary>
	/// Holds at most one power at a time, and null means none. Swaps, matching and new activations
	/// check this slot.
	/// </summary>
	private PowerBase currentActivePower;
	private bool timerPaused;

	/// <summary>
	/// Reported to analytics as the cheated flag.
	/// </summary>
	public bool m_ForceWin = false;
	
	/// <summary>
	/// Time.time of the last scored match. The start value lies far in the past, so the first match
	/// always begins with no bonus multiplier.
	/// </summary>
	private float m_LastScoreTime = -9999f;
	/// <summary>
	/// Extra factor added to 1 for each scored match that follows the previous one within
	/// PointMultiplierResetTime, capped at MaxMultiplier.
	/// </summary>
	private int m_CurrentBonusMultiplier = 0;

	/// <summary>
	/// Tick flags for update. A fall pass takes priority over a match pass, and each fall pass
	/// re-arms a match check.
	/// </summary>
	public bool checkMatchesNextTick = true;
	public bool checkForFallNextTick;
	/// <summary>
	/// Set when a power finishes or is cancelled, and cleared by PowerCompletedAnimationsEvent.
	/// While it is set, no new power can be activated.
	/// </summary>
	private bool isWaitingForPowerAnimationsToBeComplete;

	/// <summary>
	/// Positions of gems whose animations are still running. AwaitingAnimationCompletedEvent adds
	/// them and AnimationCompletedEvent removes them, both under _sync.
	/// </summary>
	private HashSet<BoardPosition> pendingAnimations = new HashSet<BoardPosition>();
	/// <summary>
	/// Achievement ids unlocked during this run. They are rewarded and reported on a win and
	/// cleared on reset.
	/// </summary>
	private List<string> pendingUnlockedAchievementsToShow = new List<string>();

    /// <summary>
    /// When set, lets swaps and some powers through even outside the Playing state, and keeps
    /// update running in PreGame or Pausing. Only resetGame clears it.
    /// </summary>
    public StartRestrictedInteractionEvent currentRestrictedInteraction;
    /// <summary>
    /// Seconds left during which the clock does not advance. Stopwatch matches and the Cascadia
    /// time bonus set it.
    /// </summary>
    public float timeFreezeCooldown;
    public bool cascadeIsRunning;
    public Dictionary<string, bool> lockedAchievementsAtGameStart = new Dictionary<string, bool>();

    
    public bool isAnimationPending() { return pendingAnimations.Count != 0; }
    public bool isAnimationPending(BoardPosition pos) { return pendingAnimations.Contains(pos); }
    
    public Direction gravityDirection = Direction.Down;
	/// <summary>
	/// Starts as GameOver, so update does nothing until a game is started.
	/// </summary>
	private GameState gameState = GameState.GameOver;
	public bool isGameActive { get { return gameState == GameState.Playing; } }
	/// <summary>
	/// Matching is allowed while playing or during a restricted interaction, unless the active
	/// power blocks matches.
	/// </summary>
	public bool CanMatch {
		get{ return ( isGameActive || currentRestrictedInteraction != null ) && ( currentActivePower == null || !currentActivePower.BlockMatches ); }
	}

    public bool canGemDropSpecialGems
    {
        get
        {
            return gamePlayProperties.canGemDropSpecialGems;
        }
    }

    public bool disableMatchLTX
    {
        get
        {
            return gamePlayProperties.disableMatchLTX;
        }
    }

    /// <summary>
    /// Also points the static instance and Match's shared properties at this controller.
    /// Registration comes last, after the properties are assigned.
    /// </summary>
    public GameController( GamePlayProperties gamePlayProperties ) {
		timeElapsed = 0;
		numMoves = 0;
		numKeysUsed = 0;
		instance = this;

		this.gamePlayProperties = gamePlayProperties;
		
		Match.gamePlayProperties = gamePlayProperties;
		
		AchievementSystem.initializeAll();
		
		registerEvents();
	}
	
	/// <summary>
	/// Guards pendingAnimations and the tick flags that animation events set.
	/// </summary>
	object _sync = new object();
	
	private void registerEvents() {
		EventController.register< StartGameEvent >( this );
		EventController.register< PauseGameEvent >( this );
		EventController.register< RestartGameEvent >( this );
		EventController.register< TrySwapGemEvent >( this );
		EventController.register< ActivatePowerEvent >( this );
		EventController.register< NextPowerPhaseEvent >( this );
		EventController.register< CancelPowerEvent >( this );
		EventController.register< PowerFinishedEvent >( this );
		EventController.register< AwaitingAnimationCompletedEvent >( this );
		EventController.register< AnimationCompletedEvent >( this );
        EventController.register<StartRestrictedInteractionEvent>(this);
		EventController.register< AchievementUnlockedEvent >( this );
		EventController.register< PowerCompletedAnimationsEvent >( this );
        EventController.register<PreGameStartEvent>( this );
        EventController.register<CascadeStartedEvent>(this);
        EventController.register<CascadeEndedEvent>(this);
    }
	
	/// <summary>
	/// Call this when discarding the controller, so it stops receiving events and the achievement
	/// system is shut down.
	/// </summary>
	public void unregisterEvents() {
		AchievementSystem.deinitializeAll();
		EventController.unregisterAll( this );
	}
	
	public void update( float deltatime ) {
		// Nothing runs in GameOver. PreGame and Pausing run only while a restricted interaction is
		// active.
		if ( !isGameActive 
        && (gameState == GameState.GameOver || currentRestrictedInteraction == null) ) {
			return;
		}
		
		// Each tick does either a fall or a match pass, never both. A match found sets both flags,
		// so the next tick lets gems fall and the one after searches again, until a search finds
		// nothing.
		if ( checkForFallNextTick ) {
			currentBoard.doFall();
			checkForFallNextTick = false;
			checkMatchesNextTick = true;
		} else if ( checkMatchesNextTick && CanMatch ) {
			var matches = currentBoard.findMatches(false);
			
			if ( matches.Count > 0 ) {
				executeMatches( matches );
				checkMatchesNextTick = true;
				checkForFallNextTick = true;
			} else {
				checkMatchesNextTick = false;
			}
		}
		
		// Win and loss are judged only after a match search found nothing to resolve.
		if ( !checkMatchesNextTick ) {
			LooseCause looseCause;
			if ( isGameWon() ) {
				winGame();
			} else if ( isGameLost( out looseCause ) ) {
				gameOver( looseCause );
			}
		}
		
		currentBoard.update();
		
        if ( isPowerActive ) {
            currentActivePower.update();
        }

		// With the time bonus bought, a cascade running and no freeze active, the clock advances
		// by half a frame and a freeze of cascadiaTimeFreezeAdditionalTime begins. During a freeze
		// only the cooldown counts down. For example, with deltatime 0.02 and an additional time
		// of 1.0, one tick adds 0.01 and then about 50 ticks add nothing.
		if (!timerPaused) {
            if (timeFreezeCooldown <= 0 && cascadiaTimeBonusBought && cascadeIsRunning)
            {
                timeElapsed += 0.5f * deltatime;
                timeFreezeCooldown = gamePlayProperties.cascadiaTimeFreezeAdditionalTime;
            }
            else if (timeFreezeCooldown > 0)
            {
                timeFreezeCooldown -= deltatime;
            }
            else
            {
                timeElapsed += deltatime;
            }
        }

		// Time-based stars can be lost just by time passing, so they are rechecked every tick and
		// not only when scoring.
		if ( gamePlayProperties.starCalculation == GamePlayProperties.StarCalculation.TimeBased ) {
			checkStars();
		}

		if (!currentLevel.isTutorialLevel)
			EventController.submitEvent(new GameTimeUpdatedEvent( gameModeController.GetAnalogClockValue() ));
	}
	
	private bool isGameWon() {
		return gameModeController.IsGameWon();
	}
	
	private bool isGameLost( out LooseCause looseCause ) {
		return gameModeController.IsGameLost( out looseCause );
	}
	
	private void gameOver( LooseCause looseCause ) {
		// GameOver is set before the loss is posted, so update stops processing right away.
		gameState = GameState.GameOver;

		postGameStats( "Lost" );
		EventController.submitEvent( new GameLostEvent( looseCause ) );
	}
	
	/// <summary>
	/// True if any power on the board is ready.
	/// </summary>
	public bool checkPowerLevels() {
		foreach ( var type in currentBoard.getPowers().Keys ) {
			if ( currentBoard.getPowers()[ type ].isReady ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A board with no possible match does not count as stuck while animations are still pending.
	/// </summary>
	public bool checkPotentialMatches() {
		if(currentBoard.findPossibleMatch() != null) {
			return true;
		}else {
			return isAnimationPending();
		}
	}
	
	/// <summary>
	/// True if any gem on the board has a type that can fix a deadlock.
	/// </summary>
	public bool checkSpecialGems() {
        bool gemWhichCanBeUsedFreely = false;
        currentBoard.forEachGem(gem => 
        {
            if (gem.type.canFixDeadlock())
            {
                gemWhichCanBeUsedFreely = true;
                return false;
            }
            return true;
        });
		return gemWhichCanBeUsedFreely;
	}

	/// <summary>
	/// The order matters. loadLevel builds the board, and resetGame clears session state and leaves
	/// GameOver. Then the state becomes Playing and GameStartedEvent carries a clone of the board.
	/// The game mode controller is created afterwards, and update uses it for win, loss and stars.
	/// </summary>
	public void onStartGame( StartGameEvent e ) {
		currentLevel = e.level;
		loadLevel();
		resetGame();
		
		currentBoard.updatePossibleGems( currentLevel );

        gameState = GameState.Playing;

        EventController.submitEvent( new GameStartedEvent( currentBoard.createClone(), currentLevel ) );
		
		gameModeController = GameModesExtension.CreateGameModeController( currentLevel.gameMode );
		gameModeController.starController.initialize();
		
		sendPowerProgressStates();
		checkMatchesNextTick = true;
	}

    /// <summary>
    /// Prepares the same board as onStartGame but leaves the state at PreGame. The keyed lock
    /// position on Tile is reset to -1 first.
    /// </summary>
    public void onPreGameStart(PreGameStartEvent e)
    {
        Tile.keyedLockCol = -1;
        Tile.keyedLockRow = -1;

        currentLevel = e.level;
        loadLevel();
        resetGame();
        gameState = GameState.PreGame;
        EventController.submitEvent( new PreGameStartFinishedEvent( currentBoard.createClone(), currentLevel ) );
    }
	
	public void onPauseGame( PauseGameEvent e ) {
        // Only Playing may pause and only Pausing may resume. Any other request returns without
        // sending GamePausedEvent.
        if (e.isPauseRequest && isGameActive)
        {
            gameState = GameState.Pausing;
            timerPaused = true;
        }
        else if (!e.isPauseRequest && gameState == GameState.Pausing)
        {
            gameState = GameState.Playing;
            timerPaused = false;
        }
        else return;
        EventController.submitEvent(new GamePausedEvent(gameState == GameState.Pausing, e.openPauseMenu));
	}
	
	/// <summary>
	/// Cleans up the current mode and powers, then starts the same level again.
	/// </summary>
	public void onRestartGame( RestartGameEvent e ) {
		doBoardCleanup();
		onStartGame( new StartGameEvent( currentLevel ) );
	}
	
	public void onAwaitingAnimationCompleted( AwaitingAnimationCompletedEvent e ) {
		lock ( _sync ) {
			pendingAnimations.Add( e.gemPos );
		}
	}
	
	public void onAnimationCompleted( AnimationCompletedEvent e ) {
		lock ( _sync ) {
			// The position is rebuilt from row and column, so removal depends on BoardPosition
			// comparing by value. Finished animations can leave gaps, so a fall and a match check
			// are both scheduled.
			pendingAnimations.Remove( new BoardPosition( e.gemPos.row, e.gemPos.column ) );
			checkForFallNextTick = true;
			checkMatchesNextTick = true;
		}
	}
	
	public void onTrySwapGem( TrySwapGemEvent e ) {
        // A swap passes if the game is playing and no active power forbids swaps, or if a
        // restricted swap interaction is in progress.
        if ( ( !isGameActive || ( isPowerActive && !currentActivePower.allowSwap ) )
                && ( currentRestrictedInteraction == null || currentRestrictedInteraction.interactionType != InteractionType.SwapGem ) )
        {
            return;
        }
		
		// In time-limited mode, swaps stop once the limit is reached, even before update reports
		// the loss.
		if ( currentLevel.gameMode == GameModes.TimeLimited && timeElapsed >= currentLevel.maximumTimeToFinish ) {
			return;
		}
		
		if ( currentBoard.swapGem( e.row, e.column, e.direction ) ) {
			checkMatchesNextTick = true;
			// Swaps made during Frenzy do not count as moves.
			if ( currentActivePower == null || currentActivePower.type != PowerType.Frenzy ) {
				numMoves++;
			}
			
			EventController.submitEvent( new GemSwappedEvent( e.row, e.column, e.direction, e.wasTappedSwap ) );
		} else {
			// A rejected swap plays the missed-swap effect instead.
			currentBoard.playMissedSwap( e.row, e.column, e.direction );
		}
	}
	
	public void onAchievementUnlocked( AchievementUnlockedEvent e ) {
		pendingUnlockedAchievementsToShow.Add(e.id);
	}

	public void onActivatePower( ActivatePowerEvent e ) {
		if ( isItOkayToActivatePower( e.type ) ) {
			activatePower( e );
		}
	}
	
	/// <summary>
	/// Cancels only if the power allows it or the event forces it.
	/// </summary>
	public void onCancelPower( CancelPowerEvent e ) {
		if ( currentActivePower != null &&
	        ( currentActivePower.canBeCancelled || e.forceCancel )
	    ) {
			cancelPower(e.type);
		}
	}
	
	public void onNextPowerPhase( NextPowerPhaseEvent e ) {
		if ( currentActivePower == null ) return;
		
		// Each phase returns the next event to send, or null when the power is done; in that case
		// PowerFinishedEvent is sent and the slot is cleared.
		var phaseEvent = currentActivePower.onNextPhase( e );
		
		// can happen if the power was cancelled in the meantime
		if ( !isPowerActive )
		{
			return;
		}

	    if ( phaseEvent != null ) {
			EventController.submitEvent( phaseEvent );
		} else { // we're done here
			EventController.submitEvent( new PowerFinishedEvent( currentActivePower.type ) );
			currentActivePower = null;
		}
	}
	
	/// <summary>
	/// Records analytics and lets the power finish. Every power except SlidePuzzle then blocks new
	/// activations until PowerCompletedAnimationsEvent arrives.
	/// </summary>
	public void onPowerFinished( PowerFinishedEvent e ) {
		if ( currentActivePower != null ) {
			Analytics.powerUsed( currentActivePower.type );
			currentActivePower.onFinish();
			if ( currentActivePower.type != PowerType.SlidePuzzle )
			{
				isWaitingForPowerAnimationsToBeComplete = true;
			}
		}
		currentActivePower = null;
	}
	
	public void onPowerCompletedAnimations( PowerCompletedAnimationsEvent e ) {
		isWaitingForPowerAnimationsToBeComplete = false;
	}

    public void onStartRestrictedInteraction(StartRestrictedInteractionEvent e)
    {
        currentRestrictedInteraction = e;
    }

    /// <summary>
    /// Read from the store at each reset. During a cascade, score adds half of the points again.
    /// </summary>
    public bool cascadiaScoreBonusBought { get; private set; }

    /// <summary>
    /// Slows and freezes the clock during cascades; see update.
    /// </summary>
    public bool cascadiaTimeBonusBought { get; private set; }

    /// <summary>
    /// Lets a stopwatch gem drop from cascade matches outside move-limited mode.
    /// </summary>
    public bool cascadiaStopwatchBought { get; private set; }

    public void onCascadeStarted(CascadeStartedEvent e)
    {
        // Read by score, the clock and special gem drops.
        cascadeIsRunning = true;
    }

    public void onCascadeEnded(CascadeEndedEvent e)
    {
        cascadeIsRunning = false;
    }

    /// <summary>
    /// Unknown power types are ignored. PowerActivatedEvent is sent before onActivate runs, and a
    /// null first phase ends the power at once.
    /// </summary>
    private void activatePower( ActivatePowerEvent e ) {
		if ( !currentBoard.getPowers().ContainsKey( e.type ) ) {
			return;
		}

		currentActivePower = currentBoard.getPowers()[ e.type ];
		EventController.submitEvent( new PowerActivatedEvent( e.type ) );
		
		var phaseEvent = currentActivePower.onActivate();					
		if ( phaseEvent != null ) {
			EventController.submitEvent( phaseEvent );
		} else { // we're done here
			EventController.submitEvent( new PowerFinishedEvent( currentActivePower.type ) );
			currentActivePower = null;
		}
	}
	
	/// <summary>
	/// Clears the slot without calling onFinish. As with finishing, it blocks activations until
	/// PowerCompletedAnimationsEvent.
	/// </summary>
	private void cancelPower(PowerType type)
	{
		isWaitingForPowerAnimationsToBeComplete = true;
		currentActivePower = null;
		EventController.submitEvent( new PowerCancelledEvent( type ) );
	}

	/// <summary>
	/// During a restricted interaction, a power is allowed if it fits the interaction type or its
	/// power type, or for any power while the interaction is one of the listed slide, rotate or
	/// frenzy phases. Readiness and game state are not checked in that case. Otherwise the power
	/// must be on the board and ready, with no power active and the game playing.
	/// </summary>
	private bool isItOkayToActivatePower( PowerType type ) {

		if (isWaitingForPowerAnimationsToBeComplete)
		{
			//Tutorial Info: Waiting for eventual Action Story Event is because PowerFinishedEvent is broadcasted with delay, but power progress bar (in HudController) is reset immedeatly
		    return false;
		}

		if (currentLevel.gameMode == GameModes.TimeLimited && timeElapsed >= currentLevel.maximumTimeToFinish)
		{
		    return false;
		}
        
	    return (currentRestrictedInteraction != null &&
           ( type.isSameAs(currentRestrictedInteraction.interactionType) ||

                   currentRestrictedInteraction.interactionType == InteractionType.PowerActivation &&
                   currentRestrictedInteraction.powerType == type ||
                   
                   currentRestrictedInteraction.interactionType == InteractionType.PowerSlideColumnPhase1 ||
                   currentRestrictedInteraction.interactionType == InteractionType.PowerSlideColumn ||
                   currentRestrictedInteraction.interactionType == InteractionType.PowerRotate2Phase1 ||
                   currentRestrictedInteraction.interactionType == InteractionType.PowerRotate3Phase1 ||
                   currentRestrictedInteraction.interactionType == InteractionType.PowerRotate4Phase1 ||
                   currentRestrictedInteraction.interactionType == InteractionType.PowerFrenzy
            )
	    ) ||

	    (!isPowerActive && 
	     isGameActive && 
	     currentBoard.getPowers().ContainsKey( type ) && 
	     currentBoard.getPowers()[ type ].isReady);
	}																	
	
	private bool isPowerActive { get { return currentActivePower != null; } }
	
	/// <summary>
	/// Cleans up the previous mode and powers before building a new 8 by 8 board. Powers are added
	/// before the level data is applied.
	/// </summary>
	private void loadLevel() {
		doBoardCleanup();
		
		currentBoard = new Board( 8, 8 );
		setupPowers();
		currentBoard.initializeFromLevel( currentLevel );
	}
	
	/// <summary>
	/// Hammer is added only when unlocked and gets empty parameter strings. Every other listed
	/// power is added with the level's amount as text and "0".
	/// </summary>
	private void setupPowers() {
		currentLevel.finalPowers.forEach ( powerType => {
            if (powerType == PowerType.Hammer)
			{
                if (!PowerManager.isLocked(PowerType.Hammer))
                {
                    currentBoard.add(PowerFactory.instantiateConcretePower(new Power(PowerType.Hammer, PowerType.Hammer.gemType(), currentLevel.powerParamInitialGemsNeeded, currentLevel.powerParamIncrementalValue, "", "")));
                }
			} else {
				Power power = new Power( powerType, powerType.gemType(), currentLevel.powerParamInitialGemsNeeded, currentLevel.powerParamIncrementalValue, String.Empty + currentLevel.powerParamAmount, "0" );
				currentBoard.add( PowerFactory.instantiateConcretePower( power ) );
			}
		});
	}
	
	/// <summary>
	/// Sends each power's starting progress so listeners can show it.
	/// </summary>
	private void sendPowerProgressStates() {
		foreach ( PowerBase power in currentBoard.getPowers().Values ) {
			EventController.submitEvent( new PowerProgressChangedEvent( power.type, power.progress, 0 ) );
		}
	}
	
	/// <summary>
	/// Leaves the state at GameOver, and the callers set the final state. Time-based stars start at
	/// 3 and can only drop; score-based stars start at 0 and can only rise.
	/// </summary>
	private void resetGame() {
		gameState           = GameState.GameOver;
		player.currentPoints = 0;
	    currentRestrictedInteraction = null;
        pendingAnimations.Clear();
		pendingUnlockedAchievementsToShow.Clear();
		
		if ( gamePlayProperties.starCalculation == GamePlayProperties.StarCalculation.TimeBased ) {
			player.currentStars = 3;
		} else {
			player.currentStars = 0;
		}
		
		timeElapsed = 0;
		numMoves = 0;
		numKeysUsed = 0;
		
		EventController.submitEvent( new GameTimeUpdatedEvent( 0 ) );

		timerPaused = false;
		currentActivePower = null;
        cascadeIsRunning = false;
        timeFreezeCooldown = 0;
        
		// Store purchases are read only here, once per game start.
		if ( store == null ) {
			cascadiaScoreBonusBought = cascadiaTimeBonusBought = cascadiaStopwatchBought = false;
		} else {
			cascadiaScoreBonusBought = store.getStoreItem( "@game.store.CascadiaScore.name@" ).isBought;
			cascadiaTimeBonusBought = store.getStoreItem( "@game.store.CascadiaTime.name@" ).isBought;
			cascadiaStopwatchBought = store.getStoreItem( "@game.store.CascadiaStopwatch.name@" ).isBought;
		}

		EventController.submitEvent( new GameResettedEvent() );
	}
	
	private void winGame() {
		// Closes the game and clears any active power and power progress. Then it merges this run
		// into the stored LevelInfo: stars, score and matches keep the maximum, while moves and
		// time keep the minimum, with 0 meaning not yet set. oldInfoCopy is a snapshot parsed from
		// the stored text before any change.
		gameState = GameState.GameOver;

		postGameStats( "Win" );

		if ( currentActivePower != null ) {
			EventController.submitEvent( new PowerFinishedEvent( currentActivePower.type ) );
			currentActivePower = null;
		}
		
		foreach ( var power in currentBoard.getPowers().Values ) {
			EventController.submitEvent( new PowerProgressChangedEvent( power.type, 0, 0 ) );
		}

        int previousWalletAmount = player.wallet;

		var oldInfo = LevelManager.getLevelInfo( currentLevel.location, currentLevel.number );
		var oldInfoCopy = LevelInfo.parse(oldInfo.location + "_" + oldInfo.levelNumber + ";" + oldInfo.asStorableText());

		if ( player.currentStars > oldInfo.numStars ) {
			oldInfo.numStars = player.currentStars;
		}
		
		int amountMatches = gameModeController is GameModeControllerTimeLimited ? (gameModeController as GameModeControllerTimeLimited).amountMatches : 0;
		
		// For example, stored moves 0 and this run 14 gives 14, while stored 12 and this run 14
		// keeps 12. Time follows the same rule.
		oldInfo.numMoves = ( numMoves < oldInfo.numMoves || oldInfo.numMoves == 0 ) ? numMoves : oldInfo.numMoves;
		oldInfo.timeNeeded = timeElapsed > oldInfo.timeNeeded && oldInfo.timeNeeded > 0 ? oldInfo.timeNeeded : timeElapsed;
		oldInfo.bestScore = player.currentPoints > oldInfo.bestScore ? player.currentPoints : oldInfo.bestScore;
		oldInfo.numMatches = amountMatches > oldInfo.numMatches ? amountMatches : oldInfo.numMatches;

		LevelManager.unlockLevel( currentLevel.location, currentLevel.number + 1 );
		
		// this needs to happen before the unlocked achievement dialogs show up
		LevelManager.updateLevelInfo( oldInfo, false );

        // Holds this run's own values rather than the best ones.
        var levelInfoCopy = new LevelInfo(currentLevel.location, currentLevel.number);

        // If the mode stayed the same, we saved the mode before
        // If the mode changed, we will save the new mode (the mode the level was played in)
        levelInfoCopy.gameMode = oldInfo.gameMode;
		
		levelInfoCopy.numMoves = numMoves;
		levelInfoCopy.numMatches = amountMatches;
		levelInfoCopy.bestScore = player.currentPoints;
		levelInfoCopy.timeNeeded = timeElapsed;
		levelInfoCopy.numStars = player.currentStars;
		levelInfoCopy.unlockedAchievements = pendingUnlockedAchievementsToShow.ToArray();
		levelInfoCopy.previousWalletAmount = previousWalletAmount;

        bool levelCardUnlocked = false;
        // The card counts as unlocked when the artifact's last piece unlocks at the next level;
        // for example, a piece at level 6 unlocks on a win of level 5. Its gem reward is paid only
        // once, and levelInfoCopy.levelCardAlreadyUnlocked is false only on the first win of a
        // level that has an artifact.
        var artifact = MainGameScreen.Instance.artifactMappings.getArtifact(oldInfo.location, oldInfo.levelNumber);
        if (artifact != null)
        {
            var pieces = artifact.pieces;
            if (pieces.Length > 0)
            {
                levelCardUnlocked = pieces[pieces.Length - 1].pieceUnlocksAtLevel - 1 == levelInfoCopy.levelNumber;
            }
            if (levelCardUnlocked && !oldInfo.levelCardAlreadyUnlocked)
            {
                player.wallet += artifact.amountOfLostGemsRewarded;
                oldInfo.levelCardAlreadyUnlocked = true;
                levelInfoCopy.levelCardAlreadyUnlocked = false;
            }
            else if (!oldInfo.levelCardAlreadyUnlocked)
            {
                oldInfo.levelCardAlreadyUnlocked = true;
                levelInfoCopy.levelCardAlreadyUnlocked = false;
            }
            else
            {
                levelInfoCopy.levelCardAlreadyUnlocked = true;
            }
        }
        // Achievements unlocked this run plus one for the card.
        oldInfo.amountOfEarnedCards = pendingUnlockedAchievementsToShow.Count + (levelCardUnlocked ? 1 : 0);
        levelInfoCopy.amountOfEarnedCards = oldInfo.amountOfEarnedCards;

        //This works since we have the same instance of LevelInfo as the one in the Location.levelList which gets save
        LevelManager.updateLevelInfo(oldInfo, false); //save the updated version for this level

		// The info is already updated in memory, and writing it out happens 1.5 seconds later.
		PromisedLeanTween.waitForSeconds( 1.5f ).Then( LevelManager.save ); // 1.5s looks good if we want the save & wait
		unlockStoreItems();
		doBoardCleanup();
		
		EventController.submitEvent( new PreGameWonEvent( levelInfoCopy ) );
        // The list is copied again after PreGameWonEvent, so GameWonEvent carries the same list
        // that is rewarded below.
        levelInfoCopy.unlockedAchievements = pendingUnlockedAchievementsToShow.ToArray();

		// previousWalletAmount was captured before these rewards and the card reward.
		pendingUnlockedAchievementsToShow.ForEach(achievementID =>
		{
			var achievement = MainGameScreen.Instance.artifactMappings.achievements.first(ac => { return ac.id == achievementID; });
			player.wallet += achievement.amountOfLostGemsRewarded;
		});

		EventController.submitEvent( new GameWonEvent( levelInfoCopy, oldInfoCopy ) );
	}
	
	private void unlockStoreItems() {
		// Tutorial levels never unlock store items.
		if ( currentLevel.isTutorialLevel || GameController.store == null ) {
			return;
		}

		List< StoreItem > newItems = GameController.store.unlockAfterLevelPlayed();
		UIStore.newUnlockedItems = newItems;
	}
	
	/// <summary>
	/// Buys the named item and runs its store action. It needs store to be set.
	/// </summary>
	void buyItem( string name ) {
		StoreItem item = GameController.store.getStoreItem( name );
		GameController.store.buy( item );
		item.storeAction.execute();
	}
	
	private void score( int points, Vector3 position ) {
		// During a cascade with the score bonus, 1000 points become 1500.
		if ( cascadiaScoreBonusBought && cascadeIsRunning ) {
			points += Mathf.RoundToInt( points * 0.5f );
		}
		
		player.currentPoints += points;
		
		checkStars();
		
		if (!currentLevel.isTutorialLevel)
			EventController.submitEvent( new PlayerScoredEvent( player.currentPoints, points, position ) );
	}
	
	private void checkStars() {
		gameModeController.starController.onUpdate();
	}

	/// <summary>
	/// Drops one star each time the current star's time threshold is passed. With star3 at 60,
	/// reaching 60 seconds with 3 stars leaves 2.
	/// </summary>
	private void checkStarsTimeBased() {
		if ( ( timeElapsed >= currentLevel.star3 && player.currentStars == 3 ) ||
		   	 ( timeElapsed >= currentLevel.star2 && player.currentStars == 2 ) ||
		  	 ( timeElapsed >= currentLevel.star1 && player.currentStars == 1 ) 
		) {
			player.currentStars--;
			
			if (!currentLevel.isTutorialLevel)
				EventController.submitEvent( new StarLostEvent( player.currentStars ) );
		}
	}
	
	/// <summary>
	/// Rises at most one star per call. With star1 1000 and star2 3000, a score of 3500 from 0
	/// stars gives 1 star now and 2 on the next call.
	/// </summary>
	private void checkStarsPointBased() {
		if ( player.currentPoints >= currentLevel.star1 && player.currentStars == 0 ) {
			player.currentStars = 1;
			
			if (!currentLevel.isTutorialLevel)
				EventController.submitEvent( new StarEarnedEvent( player.currentStars ) );
		} else if ( player.currentPoints >= currentLevel.star2 && player.currentStars == 1 ) {
			player.currentStars = 2;
			
			if (!currentLevel.isTutorialLevel)
				EventController.submitEvent( new StarEarnedEvent( player.currentStars ) );
		} else if ( player.currentPoints >= currentLevel.star3 && player.currentStars == 2 ) {
			player.currentStars = 3;
			
			if (!currentLevel.isTutorialLevel)
				EventController.submitEvent( new StarEarnedEvent( player.currentStars ) );
		}
	}

	private void executeMatches( List< Match > matches ) {
		// Currently, we set the tag on every gem in all matches since ApplicationController.isFallingOff checks matches singlewise on every gem.
		for (int i = 0; i < matches.Count; i++)
		{
			Match match = matches[i];
			for (int j = 0; j < match.gems.Count; j++)
			{
				Gem gem = match.gems[j];
				gem.taggedForMatch = true;
				if (gem.lastTouch != 0.0f)
					match.isUserMade = true;
			}
		}
		
        for (int i = 0; i < matches.Count; i++)
        {
            Match match = matches[i];
            for (int j = 0; j < match.gems.Count; j++)
            {
                // Within each match, match-4 gems are triggered before the other matchable gems.
                if (match.gems[j].type.isMatch4Gem())
                {
                    match.gems[j].onMatch(Gem.Action.Normal, null, null, null, Direction.Down);
                }
            }
            //now set all the gem's other gems to normal match
            for (int j = 0; j < match.gems.Count; j++)
            {
                if (match.gems[j].isMatchable(false))
                {
                    match.gems[j].onMatch(Gem.Action.Normal, null, null, null, Direction.Down);
                }
            }

            // A match holding only a key gem sends no MatchEvent, drops no special gem and scores
            // nothing.
            if(!(match.gems.Count == 1 && match.gems[0].type == GemType.Key))
            {
                EventController.submitEvent(new MatchEvent(match));
                //drop special gem
                tryToDropSpecialGem(match);
            }

            if (match.gems.Count == 1 && match.gems[0].type == GemType.Key)
            {
                continue;
            }

            // Points are multiplied by 1 plus the bonus. The bonus resets after more than
            // PointMultiplierResetTime without a score and grows by one per match up to
            // MaxMultiplier. With the defaults, three matches in one tick score 1x, 2x and 3x.
            int points = match.points;
            if ( ( Time.time - m_LastScoreTime ) > gamePlayProperties.PointMultiplierResetTime )
            {
                m_CurrentBonusMultiplier = 0;
            }
            points *= 1 + m_CurrentBonusMultiplier;
            score( points, Vector3.zero );
            m_CurrentBonusMultiplier++;
            if ( gamePlayProperties.MaxMultiplier < m_CurrentBonusMultiplier )
            {
                m_CurrentBonusMultiplier = gamePlayProperties.MaxMultiplier;
            }
            m_LastScoreTime = Time.time;
        }

        for (int i = 0; i < matches.Count; i++)
        {
            Match match = matches[i];
            // Remove the tag on every gem in all matches
            for (int j = 0; j < match.gems.Count; j++)
            {
                Gem gem = match.gems[j];
                gem.taggedForMatch = false;
                // A stopwatch sets the freeze to cascadiaStopWatchFreezeTime times the match size
                // unless a longer freeze is running. With 5.0 and three gems, that is 15 seconds.
                if (gem.type == GemType.StopWatch)
                {
                    float freezeTime = instance.gamePlayProperties.cascadiaStopWatchFreezeTime * match.gems.Count;
                    if (freezeTime > instance.timeFreezeCooldown)
                    {
                        instance.timeFreezeCooldown = freezeTime;
                    }
                }	
            }
        }
	}

    /// <summary>
    /// Counts keys used this game and reports the new total.
    /// </summary>
    public void useKey()
    {
        numKeysUsed++;
        EventController.submitEvent(new KeyUsedEvent(numKeysUsed));
    }

    /// <summary>
    /// Orders gems by descending lastTouch, so the most recently touched gem comes first.
    /// </summary>
    private static int GemSortHelper(Gem gem1, Gem gem2)
    {
        return -1 * gem1.lastTouch.CompareTo(gem2.lastTouch);
    }

    /// <summary>
    /// Picks the first gem, most recently touched first, whose tile allows swaps and whose cell is
    /// already empty, and marks that cell to receive the special gem the match yields. If the match
    /// yields none, a bought stopwatch may drop during a cascade outside move-limited mode. Locked
    /// types other than the stopwatch are skipped, and only pendingGemType is set here.
    /// </summary>
    public void tryToDropSpecialGem(Match match, bool skipSort = false)
    {
        if (!skipSort)
			match.gems.Sort(GemSortHelper);

        Gem lastGemWithAssignedBoardSpace = null;

        foreach (Gem gem in match.gems)
        {
            if (gem == null || gem.assignedBoardSpace == null || gem.assignedBoardSpace.tile == null)
            {
                continue;
            }

            if (gem.assignedBoardSpace.tile.allowsSwap && currentBoard.getGem(gem.row, gem.column) == null)
            {
                lastGemWithAssignedBoardSpace = gem;
                break;
            }
        }

        if (lastGemWithAssignedBoardSpace == null)
        {
            return;
        }

        int rowIndex;
        int colIndex;

        if (!currentBoard.findGem(lastGemWithAssignedBoardSpace, out rowIndex, out colIndex))
        {
            return;
        }

        GemType type = match.fromMatch(lastGemWithAssignedBoardSpace.type);
        if (type == GemType.None && cascadiaStopwatchBought && cascadeIsRunning && currentLevel.gameMode != GameModes.MoveLimited)
        {
            float random = UnityEngine.Random.value;
            if (random < instance.gamePlayProperties.StopWatchSpawnProbability)
            {
                type = GemType.StopWatch;
            }
        }

        if (type == GemType.None)
        {
            return;
        }

        if (SpecialGemUnlockingSystem.isLocked(type) && type != GemType.StopWatch)
        {
            return;
        }
        BoardSpace dropSpace = currentBoard.getBoardSpace(rowIndex, colIndex);
        dropSpace.pendingGemType = type;
    }

	/// <summary>
	/// Copes with a missing mode controller or board, so it can run before the first game.
	/// </summary>
	private void doBoardCleanup() {
		if ( gameModeController != null ) {
			gameModeController.onDestroy();
		}
		
		resetPowers();
	}
	
	private void resetPowers() {
		if ( currentBoard == null ) {
			return;
		}
		
		foreach ( var power in currentBoard.getPowers().Values ) {
			power.onDestroy();
		}
	}

	/// <summary>
	/// Reads the level from MainGameScreen.currentLevel, not from this controller, and resets the
	/// analytics stats after submitting them.
	/// </summary>
	public void postGameStats( string label ) {
        Analytics.gameState = label;
        Analytics.gameMode = MainGameScreen.currentLevel.gameMode.ToString();
        if (MainGameScreen.currentLevel.location != null)
        {
            
            Analytics.levelName = MainGameScreen.currentLevel.location + "-" + MainGameScreen.currentLevel.number;
        }
        else
        {
            Analytics.levelName = "uninitialized";
        }
        Analytics.score = player.currentPoints;
        Analytics.timePlayed = timeElapsed;
        Analytics.stars = player.currentStars;
        Analytics.numMoves = numMoves;
        Analytics.cheated = m_ForceWin;
        Analytics.submitGameStats(MainGameScreen.Instance);
        Analytics.resetStats();
	}

	/// <summary>
	/// Looks up the achievement by id and adds its reward to the shared wallet.
	/// </summary>
	static void rewardAchievement( string achievementID )
	{
		var achievement = MainGameScreen.Instance.artifactMappings.achievements.first( ac => { return ac.id == achievementID; } );
		player.wallet += achievement.amountOfLostGemsRewarded;
	}

	/// <summary>
	/// Only Playing counts as active.
	/// </summary>
	private enum GameState {
		Playing,
		GameOver,
		Pausing,
		PreGame
	}
}

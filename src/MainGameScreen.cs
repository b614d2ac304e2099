using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The part of the game which represents the screen which was touched
/// </summary>
public class MainGameScreen
	: MonoBehaviour,
	  ITouchable,
	  Listener,

	  AchievementUnlockedEventListener,
	  GameLostEventListener,
	  GamePausedEventListener,
	  GameResettedEventListener,
	  GameStartedEventListener,
	  GameWonEventListener,
	  GemSwappedEventListener,
	  MatchEventListener,
	  PlayerScoredEventListener,
	  PowerActivatedEventListener,
	  PowerCancelledEventListener,
	  PowerFinishedEventListener,
	  PowerUnlockedEventListener,
	  PreGameStartFinishedEventListener,
	  TutorialFinishedEventListener
{
	#region attributes

	//------------------------------------------------
	//	Attributes
	//------------------------------------------------

	[HideInInspector]
	public Board currentBoard { get {
		// Returns a clone of the controller's board, so every read builds a new copy. Calls made
		// on this property, such as swapGem in onGemSwapped, change only that copy and never the
		// controller's board.
		return MainGameScreen.gameController.currentBoard.createClone ();
	} }

	private AudioSystem audioSystem;

	public static Level currentLevel;

	public static MainGameScreen Instance { get; private set; }

	public AudioSource audioSource;

	[HideInInspector]
	public bool isShowingHint;

	private UIGem _lastTouchedGem;
	/// <summary>
	/// Setting a gem records its row and column at that moment. Setting null keeps the old row and
	/// column but clears the highlight, because UpdateSelectedGemHighlight runs on every set.
	/// </summary>
	public UIGem lastTouchedGem { get {
		return _lastTouchedGem;
	} set {
		_lastTouchedGem = value;
		if (_lastTouchedGem != null) {
			_lastTouchRow = _lastTouchedGem.row;
			_lastTouchCol = _lastTouchedGem.column;
		}
		UpdateSelectedGemHighlight ();
	} }

	private int _lastTouchRow = -1, _lastTouchCol = -1;

	private float gameStartedTimestamp = -1f;

	private float cooldownTime = 1f;

	public GamePlayProperties gamePlayProperties;

	public FrontEndProperties frontendProperties;

	public ArtifactMappings artifactMappings;

	/// <summary>
	/// is checked on LocationSelectionScreen.Start () and all precache routines delayed until the next screen appears
	/// </summary>
	public static bool isOnlyForPrecaching;

	public UIFader uiFader;

	/// <summary>
	/// the animator for screen overlays and background fx
	/// </summary>
	public Animator cameraAnimator;

	/// <summary>
	/// fx which rotate the board
	/// </summary>
	public GameObject m_FXRoot;

	public UIBoard board;

	//holds all powerups which are in the ui
	public Animator[] uiPowerUpAnimators;

	public Animator[] uiPowerButtonAnimators;

	public Animation uiHammerAnimator;

	public Canvas uiMainCanvas;

	/// <summary>
	/// all possible tutorials in the level. indecipated with the type of power it handles. fixed powers level will still show up
	/// </summary>
	public UIAnimationQueue[] tutorials;

	/// <summary>
	/// additional panels which get shown after the storyboard at new levels, showing the new powers
	/// </summary>
	public UIAnimationQueue[] unlockedPanelsAtTheEnd;

	/// <summary>
	/// win text game object, goes to bottom if won
	/// </summary>
	public GameObject uiWinText;

	/// <summary>
	/// lose text game object, goes to bottom if lost
	/// </summary>
	public GameObject uiLooseText;

	/// <summary>
	/// red "!" message which indicates the player there is something important show, showed after board intro
	/// </summary>
	public GameObject uiImportantMessagePanel;

	public UIAnimationQueue uiIntroAnimation;

	public SpriteRenderer uiBackgroundSpriteBlurredReference;

	public SpriteRenderer uiBackgroundSpriteReference;

	public Text uiLevelNoTextPauseMenu;

	public GameObject[] preloadingSplashObjects;

	public UISlideablePanel uiWalletContainer;

	public UILevelCompletion gameSummary;

	[Serializable]
	public class PowerUpObjects {
		public PowerType power;
		public GameObject obj;

		[HideInInspector]
		public bool isSelected;
	}

	public PowerUpObjects[] powerObjects;

	public Material ghostMaterial;

	public Text uiLoadoutSelectionText;

	public GameObject uiStartGameButton;

	private PowerUpObjects[] loadoutClones;

	public GameObject uiLoadoutPanel;

	public Text uiGameModeText;

	[Range (1, 30)]
	public int startLevel = 1;

	[HideInInspector]
	public bool requiresMatch = true;

	public string startLocation = "Nile Delta";

	public enum UIGameState {
		Intro,
		LoadoutSelection,

		/// <summary>
		/// this state is entered when the leave-game boards animations are finished and the gameboard is prepared to be play on again.
		/// it waits for the arena camera to be ready to serve starting the game
		/// </summary>
		Starting,
		Playing,
		Pausing,
		GameOver,
		StartTitle
	}

	private static UIGameState _gameState;
	public static UIGameState gameState {
		get {
			return _gameState;
		}

		private set {
			_gameState = value;
		}
	}

	private bool brokeIntroGems;
	private bool alreadySentStartGameEvent;

	[HideInInspector]
	private ITouchable currentlyActiveInput;

	[HideInInspector]
	public PowerBase currentlyActivePower;

	public bool currentlyPowerIsActive {
		get {
			return currentlyActivePower != null;
		}
	}

	public bool currentlyGameIsActive {
		get {
			return gameState == UIGameState.Playing;
		}
	}

	//        active power maker (when power is active once)
	private bool powerWasLockedBefore;

	[HideInInspector]
	public UIAnimationQueue tutorialToPlay;

	public GameObject[] timeFreezeEffects;

	public GameObject movesCover;

	public bool canUsePower {
		get {
			return !currentlyPowerIsActive && currentlyGameIsActive;
		}
	}

	public SceneQualitySetting sceneQualitySetting;

	/// <summary>
	/// text which displays during time freeze for remaining time
	/// </summary>
	public UITimeFreezeText timeFreezeText;

	public PrefabMapping generalPrefabMapping;

	public StoreItemEditor storeItems;

	private GameObject _selectedGemHighlightGameObject;

	/// <summary>
	/// The highlight object is created lazily from the "gemSelect" prefab and then reused. If no
	/// mapping has that name, this returns null, and the next SetActive call in
	/// UpdateSelectedGemHighlight throws.
	/// </summary>
	private GameObject selectedHighlight {
		get {
			if (_selectedGemHighlightGameObject == null) {
				GameObject prefab = GetGeneralPrefab ("gemSelect");
				if (prefab != null) {
					_selectedGemHighlightGameObject = GameObject.Instantiate (prefab);
					_selectedGemHighlightGameObject.SetActive (false);
				}
			}
			return _selectedGemHighlightGameObject;
		}
	}

	/// <summary>
	/// Returns the first mapping entry whose name matches exactly. It returns null when no entry
	/// matches.
	/// </summary>
	private GameObject GetGeneralPrefab (string prefabName)
	{
		foreach (var namePair in generalPrefabMapping.m_Reference) {
			if (namePair.name == prefabName) {
				return namePair.prefab.anyElement ();
			}
		}
		return null;
	}

	private bool timeFreezeEffectActive;

	/// <summary>
	/// this variable is set at onPowerActivated () and cleared on TouchUp. it indicates which sound should continue after pause is stopped
	/// </summary>
	public static AudioClips audioToContinueAfterResumeGame;

	private bool hammerIsDestroying;

	#endregion attributes

	public static GameController gameController = null;

	private LevelInfo levelWinInfo;

	private LevelInfo previousLevelInfo;

	private LooseCause looseCause;

	public void ClearBoardSelect()
	{
		lastTouchedGem = null;
	}

	/// <summary>
	/// is called when level starts, inits the ui
	/// </summary>
	private void Start()
	{
		gameState = UIGameState.LoadoutSelection;

		Instance = this;

		//init te power manager
		PowerManager.setGamePlayProperties (gamePlayProperties);
		PowerManager.load ();

		gameController = new GameController (gamePlayProperties);
		audioSystem = new AudioSystem ();

		// A precache-only load never sets up the board. It sends the player to the how-to-play
		// tutorial the first time for this profile, and to the level selection afterwards. The
		// flag is then cleared so the next load runs normally.
		if (isOnlyForPrecaching) {

			var tutorialPassed = PlayerPrefs.HasKey ("_profile" + Profiles.currentActiveProfileIndex + "_tutorialAlreadyShown");
			if (tutorialPassed) {

				var lastLocation = "Nile Delta";
				if (PlayerPrefs.HasKey ("_profile" + Profiles.currentActiveProfileIndex + "_lastLocation")) {
					lastLocation = PlayerPrefs.GetString ("_profile" + Profiles.currentActiveProfileIndex + "_lastLocation", string.Empty);
				}

				LevelSelectScreen.currentLocation = MapScreen.currentLocation = lastLocation;
				Application.LoadLevel (LocationSelectionScreen.levelSelectionScreen);
			} else {
				Application.LoadLevel ("HowToPlayTutorial");
				// The flag is written right after the tutorial scene is requested, so the tutorial
				// is offered only once for each profile.
				PlayerPrefs.SetInt ("_profile" + Profiles.currentActiveProfileIndex + "_tutorialAlreadyShown", 1);
				PlayerPrefs.Save ();
			}

			isOnlyForPrecaching = false;
			return;
		}

		preloadingSplashObjects.forEach (obj => obj.SetActive (false));

		//init
		setupGraphics ();
		setupBoardAppearence ();
		registerForEvents ();

		//make sure that gesture recognizers are not fucking up the controls
		TouchKit.removeAllGestureRecognizers ();

		// Everything below reads currentLevel. It must be set before this scene loads, either by a
		// previous screen or by onButtonNextLevelClick.
		if (currentLevel == null) {
			throw new ApplicationException ("No level was set, that should not happen!");
		}

		//show up level info, then play music
		GameObjectExtensions.FindChildByName (gameObject, "Level No.").GetComponent<Text> ().text =
			"Level No. " + (currentLevel.number + 1) + " (" + currentLevel.location + ")";
		Invoke ("playMusic", 0.01f);

		LeanTween.value (gameObject, 0, 1, 0.5f).setOnComplete (() => {
			AudioManager.PlaySfx (AudioClips.BoardIntro);
		});

		powerWasLockedBefore = false;

		// The tutorial level calls onTouchBegin with a zero position straight away. That moves
		// past any state-dependent touch handling without waiting for a real touch.
		if (currentLevel.isTutorialLevel) {
			cameraAnimator.CrossFade ("Board_Idle", 0.01f);
			onTouchBegin (Vector2.zero);
			powerObjects.forEach (pobj => {
				if (pobj.power == PowerType.Rotate2) {
					pobj.obj.SetActive (false);
				}
			});
		}

		// The 2.2 second delays match the length of the intro animation. Both Invokes use the same
		// delay, so the loadout panel shows in the same frame in which the game-start coroutine is
		// queued.
		if (uiIntroAnimation != null && !currentLevel.isTutorialLevel) {
			uiIntroAnimation.runTutorial ();
			if (shouldShowLoadoutSelection ()) {
				Invoke ("showLoadoutSelection", 2.2f);
			}
			Invoke ("invokeAsCoroutineStartTheGame", 2.2f);
		} else {
			cameraAnimator.Play ("Board_Idle");
			Invoke ("invokeAsCoroutineStartTheGame", 0.2f);
		}
		if (uiBackgroundSpriteBlurredReference != null) {
			var backgroundBlurred = Resources.Load<Sprite> ("UI/backgrounds/" + currentLevel.location + "/backgroundBlurred");
			var background = Resources.Load<Sprite> ("UI/backgrounds/" + currentLevel.location + "/background");
			uiBackgroundSpriteBlurredReference.sprite = backgroundBlurred;
			uiBackgroundSpriteReference.sprite = background;
		}

		//show moves cover for move limited maps
		if (currentLevel.gameMode == GameModes.MoveLimited) {
			movesCover.SetActive (true);

			var amountString = Localization.localize ("game.ui.infopanel.moves");
			// Capitalizes the first letter and lowercases the rest. If the localized text were
			// empty, amountString[0] would throw.
			amountString = (amountString [0] + string.Empty).ToUpper () + amountString.Substring (1).ToLower ();
			
			movesCover.GetComponentInChildren<Text> ().text = amountString;
		}

		//post game stats
		Analytics.resetStats ();
		gameController.postGameStats ("Start");

		//hide the auto-win button
		if (GameObject.Find ("autoWin") != null) {
			GameObject.Find ("autoWin").SetActive (false);
		}
	}

	/// <summary>
	/// Invoke can only call methods by name, so this wrapper exists to start the coroutine.
	/// </summary>
	public void invokeAsCoroutineStartTheGame ()
	{
		StartCoroutine (invokeStartTheGame ());
	}

	private void savePowersInLevel ()
	{
		currentLevel.finalPowers = getSelectedPowers ();
	}

	/// <summary>
	/// this methods fill post a GameStartEvent after 0.01 seconds, so that ui elements can react on their OnGameStart
	/// </summary>
	/// <returns>The start the game.</returns>
	IEnumerator invokeStartTheGame ()
	{
		yield return new WaitForSeconds (0.01f);

		savePowersInLevel ();
		EventController.submitEvent (new PreGameStartEvent (currentLevel));
		alreadySentStartGameEvent = true;

		brokeIntroGems = false;
		cameraAnimator.SetBool ("isPoweredUp", true);

		// The tween is only a timer. Its complete callback checks loadoutSelectionVisible, so the
		// game does not start under an open loadout panel.
		LeanTween.value (gameObject, 0, 1, 0.08f).setOnComplete (() => {
			if (loadoutSelectionVisible) {
				return;
			}

			cameraAnimator.SetBool ("isPoweredUp", false);
			EventController.submitEvent (new StartGameEvent (currentLevel));
			gameState = UIGameState.Playing;
		});
		yield return null;
	}

	/// <summary>
	/// plays the background music for the game, called in start delay
	/// </summary>
	private void playMusic ()
	{
		AudioManager.Instance.CrossFadeMusic ("Sounds/mus_game_" + gamePlayProperties.getLocationByName (currentLevel.location).musicName);
	}

	/// <summary>
	/// Disables the powerup objects which aren't unlocked yet
	/// </summary>
	private void setupBoardAppearence ()
	{
		// These placeholder clones have no obj. showLoadoutSelection or shouldShowLoadoutSelection
		// replace them later, and onLoadoutClick depends on the array being non-null.
		if (powerObjects != null) {
			loadoutClones = new PowerUpObjects[powerObjects.Length];
			for (var i = 0; i < loadoutClones.Length; i++) {
				loadoutClones [i] = new PowerUpObjects ();
			}

			powerObjects.forEach (elem => {
				// A locked power hides its meshes and particles but keeps its object, so the
				// button layout stays the same.
				if (PowerManager.isLocked (elem.power)) {
					var elemMeshRenderers = elem.obj.GetComponentsInChildren<MeshRenderer> ();
					foreach (var elemMeshRenderer in elemMeshRenderers) {
						elemMeshRenderer.enabled = false;
					}

					elem.obj.GetComponentsInChildren<ParticleSystem> ().forEach (ps => ps.gameObject.SetActive (false));
				}
			});
		}
	}

	/// <summary>
	/// setups low-level settings for graphics
	/// </summary>
	private void setupGraphics ()
	{
		Application.targetFrameRate = frontendProperties.TargetFramerate;
	}

	/// <summary>
	/// Registers for all relevant events
	/// </summary>
	private void registerForEvents ()
	{
		EventController.register<PlayerScoredEvent> (this);
		EventController.register<GameResettedEvent> (this);
		EventController.register<GameStartedEvent> (this);
		EventController.register<GamePausedEvent> (this);
		EventController.register<GameWonEvent> (this);
		EventController.register<GameLostEvent> (this);
		EventController.register<PowerUnlockedEvent> (this);
		EventController.register<PowerActivatedEvent> (this);
		EventController.register<PowerFinishedEvent> (this);
		EventController.register<PowerCancelledEvent> (this);
		EventController.register<GemSwappedEvent> (this);
		EventController.register<MatchEvent> (this);
		EventController.register<TutorialFinishedEvent> (this);
		EventController.register<AchievementUnlockedEvent> (this);
		EventController.register<PreGameStartFinishedEvent> (this);
	}

	/// <summary>
	/// Called when [destroy]. unregisters all events, destroys game controller instance
	/// </summary>
	void OnDestroy()
	{
		EventController.unregisterAll (this);
		gameController.unregisterEvents ();
		gameController = null;
		Instance = null;
		EventController.unregisterEverything ();
	}

	/// <summary>
	/// Called every frame, reacts on various things
	/// </summary>
	private void Update()
	{
		// This branch does nothing. It takes the Starting case so that state never reaches the
		// branches below.
		if (gameState == UIGameState.Starting && cameraIsReady && !alreadySentStartGameEvent) {
		} else if (gameState == UIGameState.Playing && !brokeIntroGems) {
			VFXSystem.createEffect1<TumbleIntroGemsFX> ();
			brokeIntroGems = true;

			//indicate that no power-related stuff is done, print the new power
			powerWasLockedBefore = false;

			// if the intro animation is over, lauch the tutorial if needed
			if (currentLevel.isTutorialLevel) {
				tutorialToPlay = null;
				tutorials.forEach (tutorial => {
					// Picks the tutorial whose type matches the first fixed power. This needs
					// fixedPowers to have at least one entry on tutorial levels, or the index
					// throws.
					if (tutorial.tutorialType.equals (currentLevel.fixedPowers [0].ToString ())) {
						tutorialToPlay = tutorial;
					}
				});

				if (!tutorialToPlay) {
					Debug.LogError ("[FATAL] there is no available tutorial for 'currentLevel.newPower'!");
				} else {
					tutorialToPlay.runTutorial ();
				}
			}
		} else if ((gameState == UIGameState.Playing && currentlyGameIsActive) || gameController.currentRestrictedInteraction != null) {
			//otherwise, go ahead
			if (Input.GetKeyDown (KeyCode.Escape)) {
				EventController.submitEvent (new PauseGameEvent (true, true));
			}

			// True while the freeze cooldown is running. The effects switch on and off only on the
			// edges where it changes, not every frame.
			var isFreezeCooldownActive = gameController.timeFreezeCooldown > 0f;
			if (isFreezeCooldownActive && !timeFreezeEffectActive) {
				timeFreezeEffects.forEach (fx => {
					fx.SetActive (true);
					var emit = fx.GetComponent<ParticleSystem> ();
					emit.enableEmission = true;
				});

				timeFreezeText.gameObject.SetActive (true);
				timeFreezeText.startAnimation ();

				timeFreezeEffectActive = true;
			} else if (!isFreezeCooldownActive && timeFreezeEffectActive) {
				timeFreezeEffects.forEach (fx => {
					var emit = fx.GetComponent<ParticleSystem> ();
					emit.enableEmission = false;
				});
				timeFreezeEffectActive = false;
			}

			//rotation "wait" indicator
			if (gameStartedTimestamp + 2f <= Time.time) {
				gameController.update (Time.deltaTime);
			}
		} else if (gameState == UIGameState.Pausing) {
			//game is active but paused, resume button
			if (Input.GetKeyDown (KeyCode.Escape)) {
				EventController.submitEvent (new PauseGameEvent (false, false));
			}
		}

		UpdateSelectedGemHighlight ();

		//Garbage Collection every 30 frames will hopefully lower the impact of the GC?
		if (Time.frameCount % 30 == 0) {
			GC.Collect ();
		}
	}

	private bool cameraIsReady {
		get {
			return true;
		}
	}

	#region event implementations

	#region gameflow

	public void onPlayerScored (PlayerScoredEvent e)
	{
		// Scales a normalized position to canvas pixels, with y flipped. For example, on an
		// 800x600 canvas, (0.5, 0.25) becomes (400, -150).
		Vector3 newPosition = new Vector3 (e.position.x * uiMainCanvas.pixelRect.width, e.position.y * (-uiMainCanvas.pixelRect.height), e.position.z);
		createScoreEffect (e.NewPoints, newPosition);
	}

	public void createScoreEffect (int points, Vector3 center)
	{
	}

	/// <summary>
	/// Called after pressing end in game summary
	/// </summary>
	/// <param name="e">E.</param>
	public void onGameResetted (GameResettedEvent e)
	{
		AudioManager.Instance.SetMusicVolume (AudioManager.musicVolume);

		brokeIntroGems = false;
	}

	/// <summary>
	/// Refreshes the level label in the pause menu from the event's level. The "{{x}}" placeholder
	/// gets the number shown to players, which starts at 1.
	/// </summary>
	public void onPreGameStartFinished (PreGameStartFinishedEvent e)
	{
		currentLevel = e.level;

		if (currentLevel.isTutorialLevel) {
			uiLevelNoTextPauseMenu.text = Localization.localize ("game.ui.pausemenu.tutorial");
		} else {
			uiLevelNoTextPauseMenu.text = Localization.localize ("game.ui.pausemenu.level").Replace ("{{x}}", "" + (currentLevel.number + 1));
		}

		assignPowersToButtons ();
		StartCoroutine (powerInitialShow ());
	}

	public void onGameStarted (GameStartedEvent e)
	{
		gameStartedTimestamp = Time.time;
		currentLevel = e.currentLevel;

		// If the hammer is unlocked but was not brought this round, its moveable part is hidden. A
		// locked hammer was already hidden in setupBoardAppearence.
		if (!currentLevel.finalPowers.Contains (PowerType.Hammer)) {
			if (!PowerManager.isLocked (PowerType.Hammer)) {
				var hammer = powerObjects.first (po => po.power == PowerType.Hammer).obj;
				hammer.FindChildByName ("HammerMoveable").SetActive (false);
			}
		}

		// reenabling game animations
		if (Match3Utility.Instance != null) {
			Match3Utility.Instance.StartAnimatedComponents ();
		}
	}

	private void assignPowersToButtons ()
	{
		if (powerObjects != null) {
			//disable each power except the fixed ones

			foreach (PowerType pt in currentBoard.getPowers().Keys) {

				foreach (var po in powerObjects) {
					if (po.power == pt) {
						var powerMeshRenderers = po.obj.GetComponentsInChildren<MeshRenderer> (true);
						foreach (var meshRenderer in powerMeshRenderers) {

							var newPower = PowerTypeExtensions.fromName ("currentLevel.newPower");
							if (newPower == pt && PowerManager.isLocked (newPower)) {
								// Fills the progress bar and then hides the object. This happens
								// once for each mesh renderer, and the break stops the search at
								// the first matching object.
								po.obj.GetComponentsInChildren<UIProgressBar> (true) [0].setProgress (1, 1.6f);
								po.obj.SetActive (false);
							}

							meshRenderer.enabled = true;
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// fills progress bar, waits for it to complete, viibrates the bar
	/// </summary>
	/// <returns>The initial show.</returns>
	IEnumerator powerInitialShow ()
	{
		yield break;
	}

	#region won / lost

	/// <summary>
	/// is called after WinMenu's defined scene change time, grubs win data out of board and activates the WinMenu
	/// </summary>
	/// <param name="e">E.</param>
	public void onGameWon (GameWonEvent e)
	{
		gameState = UIGameState.GameOver;
		levelWinInfo = e.levelWinInfo;
		previousLevelInfo = e.previousLevelInfo;

		StartCoroutine (winRoutine ());
	}

	/// <summary>
	/// disables the board, animates it and shows the level completion summary (or returns to level selection after a tutorial)
	/// </summary>
	IEnumerator winRoutine ()
	{
		//disable interaction with game elements
		foreach (var bc in GetComponentsInChildren<BoxCollider> ()) {
			bc.enabled = false;
		}

		//animate board
		StartCoroutine (winBoardAnimation ());

		if (!currentLevel.isTutorialLevel) {
			MapScreen.previousLevelInfo = previousLevelInfo;
			MapScreen.nextGameSummaryToShow = levelWinInfo;

			//update wallet BEFORE  game summary will be animated
			GameObjectExtensions.FindChildByName (uiWalletContainer.gameObject, "Amount").GetComponent<Text> ().text = levelWinInfo.previousWalletAmount + "";
			LeanTween.value (uiWalletContainer.gameObject, 0, 1, 1f).setOnUpdate (delegate (float f) { //show wallet content
					uiWalletContainer.animatablePosition = f;
			});

			//new artifact card unlocking logic: check if level will unlock card which has not been unlocked already
			var earnedLevelCardThisLevel = false;
			var artifact = Instance.artifactMappings.getArtifact (levelWinInfo.location, levelWinInfo.levelNumber);
			if (artifact != null) {
				var pieces = artifact.pieces;
				if (pieces.Length > 0) {
					// The level card is earned on the level where the last piece unlocks.
					// pieceUnlocksAtLevel starts at 1 and levelNumber starts at 0, hence the minus
					// one. For example, a value of 5 matches level index 4.
					earnedLevelCardThisLevel = (pieces[pieces.Length - 1].pieceUnlocksAtLevel - 1) == levelWinInfo.levelNumber;
				}

				if (earnedLevelCardThisLevel && !levelWinInfo.levelCardAlreadyUnlocked) {
					UICardCollection.isCardPending.Add (artifact.id);
				}
			}

			//level complete routine
			Achievement[] unlockedAchievements = levelWinInfo.unlockedAchievements.asList ().map (id => AchievementSystem.get (id)).ToArray ();
			gameSummary.showLevelCompletion (unlockedAchievements, levelWinInfo, true);
		} else {
			updateTutorialAlreadyPlayedTable ();

			GameObject.Find ("InkSplash").GetComponent<InkSplashEffect> ().loadScene (LocationSelectionScreen.levelSelectionScreen);
		}

		yield return null;
	}

	/// <summary>
	/// blows up the board pop by pop from left-bottom to top-right to indicate the user that he has won
	/// </summary>
	/// <returns>The board animation.</returns>
	private IEnumerator winBoardAnimation ()
	{
		//do explosion animation
		AudioManager.PlaySfx (AudioClips.LevelComplete);
		m_FXRoot.GetComponent<Animation> ().Play ("WinAnimation");

		//having an wonderful and awesome explosion effect below the board, blowing up pop by pop
		for (int i = 0; i < 16; i++) {
			// On waves 1 and 6 only, a snake runs down from a random column in row 0 and another
			// runs right from a random row in column 0. The range is 0 to 7.
			if (i == 1 || i == 6) {
				board.explodeSnake (0, UnityEngine.Random.Range (0, 8), Direction.Down);
				board.explodeSnake (UnityEngine.Random.Range (0, 8), 0, Direction.Right);
			}

			for (int j = 0; j <= i; j++) {
				//find gem which is "in depth"
				Gem gemOld = currentBoard.getGem (i - j, j);
				Tile tile = currentBoard.getTile (i - j, j);

				//translate the gem to the graphic world
				int gemIndex = (j + (i - j) * currentBoard.width);
				UIGem gem = null;
				if (gemIndex < currentBoard.width * currentBoard.height) {
					gem = board.gems [gemIndex];
				}
				if (gem != null) {
					gem.handleMatch (MatchStyle.Bomb, GemType.NotSet);
				}
				if (tile != null) {
					if (tile.state == TileState.Empty) {
						VFXSystem.createEffect (VFXEffects.TileLockBreak, board.tiles [gemIndex].transform.position);
					}
					board.tiles [gemIndex].onTileStateChanged (new TileStateChangedEvent (i - j, j, TileState.Damaged, TileState.Normal));
				}
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// Marks the tutorial's power group as played in this profile's table. All rotate powers share
	/// one group and both slide powers share another, so one tutorial counts for the whole group.
	/// The row is created as "false" if missing, then set to "true".
	/// </summary>
	public void updateTutorialAlreadyPlayedTable ()
	{
		SimpleDB samDataBase = new PlayerPrefsSimpleDBImpl ();
		samDataBase.setDatabase ("_profile" + Profiles.currentActiveProfileIndex);
		DBTable tutorialAlreadyPlayDataTable = samDataBase.getTable ("tutorialAlreadyPlayed");
		string groupName = string.Empty;

		switch (currentLevel.fixedPowers [0]) {
		case PowerType.Rotate2:
		case PowerType.Rotate3:
		case PowerType.Rotate4:
			groupName = "rotateGroup";
			break;
		case PowerType.SlideRow:
		case PowerType.SlideColumn:
			groupName = "slideGroup";
			break;
		case PowerType.Hammer:
			groupName = "hammerGroup";
			break;
		case PowerType.Frenzy:
			groupName = "frenzyGroup";
			break;
		default:
			groupName = currentLevel.fixedPowers [0].ToString ();
			break;
		}

		var rowToEdit = tutorialAlreadyPlayDataTable.getRows ().first (r => r [0] == groupName);
		if (rowToEdit == null) {
			tutorialAlreadyPlayDataTable.addRow (new string[] { groupName, "false" });
			rowToEdit = tutorialAlreadyPlayDataTable.getRows ().first (r => r [0] == groupName);
		}
		rowToEdit [1] = "true";

		samDataBase.updateTable (tutorialAlreadyPlayDataTable);

	}

	public void onGameLost (GameLostEvent e)
	{
		gameState = UIGameState.GameOver;
		looseCause = e.looseCause;
		AudioManager.Instance.StopMusic ();

		//normal level
		Invoke ("goToLoseScreen", 0f);
	}

	private void goToWinScreen ()
	{
		FEManager.Instance.LoadScreen ("WinMenu");
	}

	private void goToLoseScreen ()
	{
		showLooseText ();

		// The lose text stays up for 2 seconds before the replay menu loads. The cause text is set
		// after LoadScreen, so m_CurrentScreen must already be the replay menu by then.
		LeanTween.value (gameObject, 0f, 1f, 2.0f).setOnComplete ((a) => {
			FEManager.Instance.LoadScreen ("ReplayLostLevelMenu");
			FEManager.Instance.m_CurrentScreen.FindChildByName ("Cause").GetComponent<Text> ().text =
				Localization.localize ("game.ui.loosecause." + looseCause.ToString ().ToLower ());
		});
	}

	/// <summary>
	/// shows the win text on top canvas
	/// </summary>
	private void showWinText ()
	{
		var win = Instantiate (uiWinText);
		win.transform.SetParent (uiMainCanvas.transform, false);
		win.gameObject.SetActive (true);
	}

	/// <summary>
	/// shows the lose text on top canvas
	/// </summary>
	private void showLooseText ()
	{
		var loose = Instantiate (uiLooseText);
		loose.transform.SetParent (uiMainCanvas.transform, false);
		loose.gameObject.SetActive (true);

		var localAltText = loose.FindChildByName ("LocalizationAlternative");
		// Languages other than English hide the lose image and show localized text instead.
		if (Localization.currentLanguage != "en") {
			loose.GetComponent<Image> ().enabled = false;

			localAltText.SetActive (true);
			localAltText.GetComponent<Text> ().text = Localization.localize ("game.ui.lostmenu.title");
		}
	}

	#endregion won / lost

	#region power

	public void onPowerUnlocked (PowerUnlockedEvent e)
	{
		Debug.Log ("A power was unlocked! " + e.powername);
	}

	#endregion power

	#region achievement

	public void onAchievementUnlocked (AchievementUnlockedEvent e)
	{
		UICardCollection.isCardPending.Add (e.id);
	}

	#endregion achievement

	#endregion gameflow

	#region touch

	/// <summary>
	/// 
	/// handles touch events on the universe
	/// 
	/// </summary>
	public bool onTouchBegin(Vector2 pos)
	{
		// The checks run in priority order: game summary taps, then tutorial button waits, then
		// intro skip, then board input. Touches that match none of these clear the selection and
		// cancel an active power.
		if (gameState == UIGameState.GameOver && gameSummary.isRunning ()) {
			return gameSummary.onTap (pos);
		} else if (tutorialToPlay != null && tutorialToPlay.awaitingButtonPress ()) {
			//first of all, check for tutorial presence!
			tutorialToPlay.buttonPressed ();
			return false;
		} else if (gameState == UIGameState.Intro) {
			//if still in intro, go to starting mode
			gameState = UIGameState.Starting;
			//tell the camera to set HomeState
			cameraAnimator.SetBool ("isStarting", true);
			return true;
		} else if ((gameState == UIGameState.Playing && currentlyGameIsActive) || gameController.currentRestrictedInteraction != null) {
			//else, check what the touch means
			if (gameStartedTimestamp + 2f > Time.time) {
				return false;
			}

			// An input set by setActiveInput, such as a power, takes every touch until onTouchEnd,
			// onPowerCancelled or onPowerFinished clears it.
			if (currentlyActiveInput != null)
			{
				ClearBoardSelect ();
				return currentlyActiveInput.onTouchBegin (pos);
			}

			//avoid starting input if player touched below board or beside it
			Ray ray = Camera.main.ScreenPointToRay (pos);
			Vector3 boardAnchor;
			int row, col;

			// The board takes the touch only if the ray hits a board cell. Touches outside the
			// board fall through to the cancel below.
			if (board.RaycastForSpace (ray, out boardAnchor, out row, out col)) {
				currentlyActiveInput = board;
				return currentlyActiveInput.onTouchBegin (pos);
			}
		}

		ClearBoardSelect ();

		/* basically, clears the game when he clicks outside the board */
		if (currentlyPowerIsActive) {
			EventController.submitEvent(new CancelPowerEvent(currentlyActivePower.type, false));
		}
		return false;
	}

	/// <summary>
	/// handles touches on the universe
	/// </summary>
	/// <param name="pos">position on the screen</param>
	public void onTouchMove(UnityEngine.Vector2 pos)
	{
		if (currentlyActiveInput != null)
		{
			currentlyActiveInput.onTouchMove (pos);
		}
	}

	/// <summary>
	/// handles touches on the universe
	/// </summary>
	public void onTouchEnd()
	{
		// Clears the input after each touch ends, so the next onTouchBegin checks the board again.
		if (currentlyActiveInput != null)
		{
			currentlyActiveInput.onTouchEnd ();
			currentlyActiveInput = null;
		}
	}

	#endregion touch

	#region additional ui logic

	public void onPauseButtonClick()
	{
		AudioManager.PlaySfx (AudioClips.Click);
		var target = gameObject.FindChildByName ("PauseButton");

		animatePauseHintButton (target, () => {
			// Before the game starts, no pause event is sent, and the pause menu is opened
			// directly.
			if (gameState == UIGameState.LoadoutSelection) {
				//pausing game before it has started
				Invoke ("delayedGoToPauseMenuComplete", 0.0f);
			} else {
				EventController.submitEvent(new PauseGameEvent(true, true));
			}
		});
	}

	public void onShowHintClick()
	{
		if (currentlyPowerIsActive) {
			return;
		}

		AudioManager.PlaySfx (AudioClips.Click);
		var target = gameObject.FindChildByName ("HintButton");

		animatePauseHintButton (target, () => {
			//get possible result
			PossibleMatch match = currentBoard.findPossibleMatch();

			// A possible match's gem index uses the same row times width plus column layout. When
			// no match exists, the hint points to a power that is already charged.
			if (match != null)
			{
				//create gem-swap animation
				board.gems [match.possibleMatchMakingGem.row * currentBoard.width + match.possibleMatchMakingGem.column].startHintAnimation ();
			}
			else
			{
				showActivePowerAsHint();
			}
		});
	}

	private void showActivePowerAsHint()
	{
		// find out which power is usable
		GameObject powerToHighlight = null;
		var isRotate = false;
		powerObjects.forEach (po => {
			var progress = po.obj.GetComponentInChildren<UIProgressBar> ().getProgress ();
			// Only the first power with a full bar is used, in powerObjects order.
			if (progress >= 1 && powerToHighlight == null) {
				powerToHighlight = po.obj;
				isRotate = po.power == PowerType.Rotate2 || po.power == PowerType.Rotate3 || po.power == PowerType.Rotate4;
			}
		});

		// to be safe, if there is nothing to highlight, don't do it
		if (powerToHighlight == null) {
			return;
		}

		// if highlight is a rotation gem, mark the unused ones in a smart way
		if (isRotate) {
			powerObjects.filter (po => 
				(po.power == PowerType.Rotate2 || po.power == PowerType.Rotate3 || po.power == PowerType.Rotate4) && !PowerManager.isLocked (po.power)
			).forEach (po => {
				triggerOutlineHint (po.obj);
			});
		} else {
			triggerOutlineHint (powerToHighlight);
		}
	}

	private void triggerOutlineHint (GameObject powerToHighlight)
	{
		if (powerToHighlight == null) {
			return;
		}

		var loadoutSelectionOutlines = powerToHighlight.FindChildrenByNameStart ("LoadoutSelectionOutline");
		loadoutSelectionOutlines.forEach (o => {
			o.SetActive (true);

			var sr = o.GetComponent<SpriteRenderer> ();
			sr.color = new Color (0.052941177f, 1f, 0.049411766f, 0f);

			// Ping-pong with a repeat count of 6 gives three fade-in and fade-out cycles of 0.3
			// seconds each way.
			var tween = LeanTween.value (powerToHighlight, 0, 1, 0.3f).setEase (LeanTweenType.easeInOutSine).setLoopPingPong ().setRepeat (6).setOnUpdate ((f) => {
				sr.color = sr.color.withAlpha (f);
			}).setOnComplete (() => {
			});

		});
	}

	private void printDebugInfos()
	{
		Debug.Log ("b-real\n" + gameController.currentBoard.ToString ());
		Debug.Log ("b-copy\n" + currentBoard.ToString ());
		Debug.Log ("b-ui\n" + board.ToString ());

		string s = "";
		for (int row = 0; row < currentBoard.height; row++)
		{
			for (int col = 0; col < currentBoard.width; col++)
			{
				if (GameController.instance.isAnimationPending (new BoardPosition (row, col)))
				{
					s += "[X] ";
				}
				else
				{
					s += "[ ] ";
				}
			}
			s += "\n";
		}
		Debug.Log ("anim pendings:\n" + s);
	}

	private void animatePauseHintButton (GameObject go, Action onComplete = null)
	{
		Vector3 startRot = Vector3.zero;
		var rotation = new Vector3(startRot.x, startRot.y, 10);

		LeanTween.rotateLocal (go, rotation, 0.45f).setEase (LeanTweenType.easeOutSine).setOnComplete (() => {
			LeanTween.rotateLocal (go, startRot, 0.25f).setEase (LeanTweenType.easeOutSine).setOnComplete (() => {
				if (onComplete != null) {
					onComplete ();
				}
			});
		});
	}

	public void onHammerButtonClick ()
	{
		// The hammer button does nothing on tutorial levels.
		if (currentLevel.isTutorialLevel) {
			return;
		}

		if (gameState == UIGameState.LoadoutSelection) {
			onLoadoutClick (PowerType.Hammer);
			
		} else {
			// Clicking the hammer button while the hammer is active cancels it. Otherwise the
			// click asks to activate it.
			if (currentlyActivePower != null && currentlyActivePower.type == PowerType.Hammer) {
				EventController.submitEvent (new CancelPowerEvent (PowerType.Hammer, false));
			} else {
				EventController.submitEvent (new ActivatePowerEvent (PowerType.Hammer));
			}
		}
	}

	#endregion additional ui logic

	#region additional event implementations

	/// <summary>
	/// This writes _gameState directly. Unpausing always returns to Playing, whatever state the
	/// game paused from.
	/// </summary>
	public void onGamePaused(GamePausedEvent e)
	{
		if (e.paused) {

			if (e.openPauseMenu) {
				Invoke ("delayedGoToPauseMenuComplete", 0.0f);
			}

			_gameState = UIGameState.Pausing;

			Match3Utility.Instance.StopAnimatedComponents ();

			// The sound held in audioToContinueAfterResumeGame is paused and resumed along with
			// the game.
			if (audioToContinueAfterResumeGame != null) {
				AudioManager.PauseSfx (audioToContinueAfterResumeGame, false);
			}
		} else {
			AudioManager.Instance.SetMusicVolume (AudioManager.musicVolume);

			Match3Utility.Instance.StartAnimatedComponents ();

			_gameState = UIGameState.Playing;

			if (audioToContinueAfterResumeGame != null) {
				AudioManager.ContinueSfx (audioToContinueAfterResumeGame, false);
			}
		}
	}

	private void delayedGoToPauseMenuComplete ()
	{
		AudioManager.Instance.SetMusicVolume (AudioManager.musicVolume * frontendProperties.MusicPauseMenuVolumeMultiplier);

		Match3Utility.Instance.StopAnimatedComponents ();
		FEManager.Instance.LoadScreen ("PauseMenu");
	}

	public void onPowerActivated(PowerActivatedEvent e)
	{
		// if no power is present, its impossible to activate that power
		if (!currentBoard.getPowers().ContainsKey(e.type))
		{
			return;
		}

		ClearBoardSelect ();

		AudioManager.PlaySfx(AudioClips.Click);
		currentlyActivePower = currentBoard.getPowers()[e.type];

		if (e.type == PowerType.Hammer)
		{
			//start hammer animation in UI AND start tablet glasses
			Animator a = GameObjectExtensions.FindChildByName(gameObject, "Hammer").GetComponent<Animator>();
			a.SetBool("isHammerActive", true);
			GameObjectExtensions.FindChildByName(gameObject, "CFXM2_HammerGlassHit").SetActive(true);

			//break glass, FX for glass break
			var glass = GameObjectExtensions.FindChildByName(gameObject, "polySurface492");
			AudioManager.PlaySfx(AudioClips.HammerGlassBreak);
			LeanTween.value(glass, 0, 1, 0.1f).setOnComplete((o) =>
			{
				glass.SetActive(false);
			});
			
			//start FX & sounds for hammer onTouchDown relocation
			LeanTween.cancel(GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable"));
			GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable").transform.localPosition = Vector3.zero;
			GameObjectExtensions.FindChildByName(gameObject, "CFXM3_HammerActiveAura").SetActive(true);
			hammerIsDestroying = false;
		}
	}

	public void onPowerCancelled(PowerCancelledEvent e)
	{
		// Resets the hammer's visuals, then sends PowerCompletedAnimationsEvent. Every cancel
		// clears the active power and input, hammer or not.
		if (currentlyActivePower != null && currentlyActivePower.type == PowerType.Hammer)
		{
			//stop hammer animation in UI and restore tablet glass
			GameObjectExtensions.FindChildByName(gameObject, "CFXM2_HammerGlassHit").SetActive(false);
			GameObjectExtensions.FindChildByName(gameObject, "polySurface492").SetActive(true);
			Animator hammerAnimator = GameObjectExtensions.FindChildByName(gameObject, "Hammer").GetComponent<Animator>();
			hammerAnimator.SetBool("isHammerActive", false);
			hammerAnimator.SetBool("isHammerDestroying", false);

			//end FX & sounds for hammer onTouchDown relocation
			LeanTween.cancel(GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable"));
			LeanTween.moveLocal(GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable"),
				Vector3.zero,
				0.75f);
			GameObjectExtensions.FindChildByName(gameObject, "CFXM3_HammerActiveAura").SetActive(false);
			EventController.submitEvent(new PowerCompletedAnimationsEvent());
		}

		//nothing is going on
		currentlyActivePower = null;
		currentlyActiveInput = null;
	}

	public void onGemSwapped (GemSwappedEvent e)
	{
		currentBoard.swapGem (e.sourceRow, e.sourceColumn, e.sourceDirection);
	}

	public void onMatch (MatchEvent e)
	{
	}

	#endregion additional event implementations

	/// <summary>
	/// when user wants to navigate to next level, do it via LM
	/// called on WinMenu only
	/// </summary>
	public void startNextLevel ()
	{
		// Looks up the next level first. On failure, currentLevel keeps its previous value.
		var nextLevel = LevelManager.loadNextLevel (currentLevel.location, currentLevel.number);
		if (nextLevel == null) {
			Debug.LogError ("seems like there is no next level?");
			return;
		}
		currentLevel = nextLevel;

		EventController.submitEvent (new StartGameEvent (currentLevel));
		alreadySentStartGameEvent = true;
	}

	/// <summary>
	/// The hammer's return time grows with distance at 0.00038 seconds per unit. For example, 1000
	/// units takes 0.38 seconds. The distance uses the world position, while the move uses local
	/// coordinates.
	/// </summary>
	public void onPowerFinished (PowerFinishedEvent e)
	{
		//in case of hammer, do the tablet lighting and charging
		if (currentlyActivePower != null && currentlyActivePower.type == PowerType.Hammer)
		{
			//animate tablet lightning
			GameObjectExtensions.FindChildByName(gameObject, "CFXM2_HammerGlassHit").SetActive(false);

			Animator hammerAnimator = GameObjectExtensions.FindChildByName (gameObject, "Hammer").GetComponent<Animator> ();
			hammerAnimator.SetBool ("isHammerActive", false);
			hammerAnimator.SetBool ("isHammerDestroying", false);

			//animate hammer returning
			AudioManager.PlaySfx (AudioClips.GemSmashed);
			var hammer = GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable");
			Vector3 target = Vector3.zero;
			var targetDistance = (target - hammer.transform.position).magnitude;
			var safeFactor = 0.00038f;
			var time = safeFactor * targetDistance;

			LeanTween.cancel(hammer);
			LeanTween.moveLocal(hammer,
				target,
				time).setOnComplete(() => {
					GameObjectExtensions.FindChildByName(gameObject, "polySurface492").SetActive(true);
					GameObjectExtensions.FindChildByName(gameObject, "CFXM3_HammerActiveAura").SetActive(false);
			});

			//submit completion event
			EventController.submitEvent (new PowerCompletedAnimationsEvent ());
		}

		currentlyActivePower = null;
		currentlyActiveInput = null;
	}

	public void onButtonNextLevelClick ()
	{
		var nextLevel = LevelManager.loadNextLevel (currentLevel.location, currentLevel.number);

		if (nextLevel != null) {
			currentLevel = nextLevel;
			Application.LoadLevel (Application.loadedLevel);
		} else {
			Application.LoadLevel (LocationSelectionScreen.levelSelectionScreen);
		}
	}

	public void onButtonMapScreenClick ()
	{
		var nextLevel = LevelManager.loadNextLevel (currentLevel.location, currentLevel.number);

		if (nextLevel != null) {			
			LevelSelectScreen.currentLocation = MapScreen.currentLocation = currentLevel.location;
			// Moves the map to the next level, number plus one, before loading level selection.
			// This happens only when a next level exists.
			LevelSelectScreen.m_CurrentLevel = MapScreen.m_CurrentLevel = currentLevel.number + 1;
			Application.LoadLevel (LocationSelectionScreen.levelSelectionScreen);
		} else {
			Application.LoadLevel (LocationSelectionScreen.levelSelectionScreen);
		}
	}

	public void onButtonRestartClick()
	{
		Application.LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Ignores new calls while a smash is running. The flag is reset only when the hammer power is
	/// activated. onComplete runs 0.7 seconds after the hammer reaches the cell.
	/// </summary>
	public void doHammerAnimation (BoardPosition where, Action onComplete)
	{
		if (hammerIsDestroying) {
			return; //already running before
		}

		hammerIsDestroying = true;
		Animator hammerAnimator = GameObjectExtensions.FindChildByName(gameObject, "Hammer").GetComponent<Animator>();
		hammerAnimator.SetBool("isHammerActive", true);
		hammerAnimator.SetBool ("isHammerDestroying", true);

		var hammer = GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable");
		// Aims 88 units below the cell's position. Travel time is 0.00018 seconds per unit, so 500
		// units takes 0.09 seconds.
		Vector3 target = board.GetPositionFor (where.row, where.column) + new Vector3(0f, -88f, 0f);
		var targetDistance = (target - hammer.transform.position).magnitude;
		var safeFactor = 0.00018f;
		var time = safeFactor * targetDistance;

		//animate hammer to clicked position
		LeanTween.move(hammer,
			target,
			time).setOnComplete(() => {

				//wait for animation to complete the frame sequence
				LeanTween.value(GameObjectExtensions.FindChildByName(gameObject, "HammerMoveable"), 0, 1, 0.7f).setOnComplete(() => {
					onComplete ();
				});
			});
	}

	public void setActiveInput (ITouchable activeInput)
	{
		this.currentlyActiveInput = activeInput;
	}

	public void onTutorialFinished (TutorialFinishedEvent e)
	{
		// when the selected tutorial was paused, remove the pause
		// this way, the gameboard is reenabled
		if (e.tutorial == tutorialToPlay && e.tutorial.pauseGameWhilePlaying) {
			EventController.submitEvent (new PauseGameEvent (false, false));
		}
	}

	#endregion event implementations

	/// <summary>
	/// Throws if loadoutClones is null. Fixed powers cannot be deselected, and the three rotate
	/// powers are selected and deselected together.
	/// </summary>
	public void onLoadoutClick (PowerType pt)
	{
		//do an exception break here if loadout is wrong
		if (loadoutClones == null) {
			throw new ApplicationException ("invalid state. cannot select loadout while loadout clones are not set");
		}

		//check for valid input, e.g. for all locked powers we do no selection
		if (PowerManager.isLocked (pt)) {
			return;
		}

		//ok, let's select or deselect this power
		AudioManager.PlaySfx (AudioClips.Click);

		// count elements which are already selected before triggering click event
		var selected = loadoutClones.reduce ((sum, elem) => sum + (elem.isSelected ? 1 : 0), 0);
		// to do so, decrement before-selected value by amount of artificial powers
		selected -= currentLevel.fixedPowers.Length;
		//... and by rotation and flips
		selected -= loadoutClones.filter (elem => elem.power == PowerType.Rotate3 && elem.isSelected).Length > 0 ? 1 : 0;
		selected -= loadoutClones.filter (elem => elem.power == PowerType.Rotate4 && elem.isSelected).Length > 0 ? 1 : 0;

		//do selection OR deselection if allowed
		loadoutClones.forEach (c => {
			var isRotationGroupPower = (pt == PowerType.Rotate2 || pt == PowerType.Rotate3 || pt == PowerType.Rotate4) && 
				(c.power == PowerType.Rotate2 || c.power == PowerType.Rotate3 || c.power == PowerType.Rotate4);

			// only touch the pressed power
			if (c.power == pt || isRotationGroupPower) {

				//do deselect of touched power
				if (c.isSelected && !currentLevel.fixedPowers.Contains (pt)) {

					var selectionCheckmark = c.obj.FindChildByName ("LoadoutSelectionCheckmark");
					if (selectionCheckmark != null) {
						selectionCheckmark.SetActive (false);
					}

					var agArray = GameObjectExtensions.FindChildrenByNameStart (c.obj, "AssignedGem");
					agArray.forEach (ag => ag.SetActive (false));

					var ftArray = GameObjectExtensions.FindChildrenByNameStart (c.obj, "LoadoutSelectionOutline");
					ftArray.forEach (o => {
						var sr = o.GetComponent<SpriteRenderer> ();
						sr.color = new Color (0.5294118f, 1f, 0.49411765f, 1f);

						var tween = LeanTween.value (c.obj, 1, 0, 1f).setEase (LeanTweenType.easeInOutSine).setLoopPingPong ().setOnUpdate ((f) => {
							sr.color = sr.color.withAlpha (f);
						});
					});

					c.isSelected = false;
				} else {
					//do select of touched power
					if (currentLevel.amountChoosablePowers - selected > 0 && !PowerManager.isLocked (c.power)) {
						
						var selectionCheckmark = c.obj.FindChildByName ("LoadoutSelectionCheckmark");
						if (selectionCheckmark != null) {
							selectionCheckmark.SetActive (true);
						}

						var agArray = GameObjectExtensions.FindChildrenByNameStart (c.obj, "AssignedGem");
						agArray.forEach (ag => ag.SetActive (true));

						LeanTween.cancel (c.obj);
						var ftArray = GameObjectExtensions.FindChildrenByNameStart (c.obj, "LoadoutSelectionOutline");
						ftArray.forEach (o => {
							o.GetComponent<SpriteRenderer> ().color = new Color (0, 1, 0, 1);
						});

						c.isSelected = true;
					}
				}
			}
		});	

		// now some portion of the loadouts have been selected
		// count the results again and check if level can be started

		selected = loadoutClones.reduce ((sum, elem) => sum + (elem.isSelected ? 1 : 0), 0);
		// to do so, decrement before-selected value by amount of artificial powers
		selected -= currentLevel.fixedPowers.Length;
		//... and by rotation and flips
		selected -= loadoutClones.filter (elem => elem.power == PowerType.Rotate3 && elem.isSelected).Length > 0 ? 1 : 0;
		selected -= loadoutClones.filter (elem => elem.power == PowerType.Rotate4 && elem.isSelected).Length > 0 ? 1 : 0;

		// The start button appears only once no free choices are left.
		var allSelected = currentLevel.amountChoosablePowers - selected <= 0;
		if (allSelected) {
			//show "start" button, inform user that he can start now
			uiLoadoutSelectionText.text = "";
			loadoutPanelToFull (false);

		} else {
			var left = currentLevel.amountChoosablePowers - selected;
			var selectText = Localization.localize ("@loadout.selection.text@").Replace ("{{x}}", "" + left);
			selectText = UILevelCompletion.resolveTextSize (selectText, 30);
			uiLoadoutSelectionText.text = selectText;

			//indicator since no availability
			startLoadoutPanelCooldown ();
		}

		uiStartGameButton.SetActive (allSelected);
	}

	private bool loadoutSelectionVisible;

	/// <summary>
	/// show the loadout selection when fresh game is initialized
	/// </summary>
	private void showLoadoutSelection ()
	{
		loadoutSelectionVisible = true;

		if (powerObjects != null) {

			//preload all powers into clone attribuite array
			loadoutClones = new PowerUpObjects[powerObjects.Length];
			for (var i = 0; i < loadoutClones.Length; i++) {
				loadoutClones [i] = new PowerUpObjects ();
			}

			var counter = 0;
			powerObjects.forEach (elem => {

				//deselect fixed powers, which are contained in either forbidden powers or noShow array
				if (currentLevel.forbiddenPowers.Contains (elem.power) || PowerManager.isLocked (elem.power)) {
					return;
				}

				//enable and deselect rest
				var selectionCheckmark = elem.obj.FindChildByName ("LoadoutSelectionCheckmark");
				if (selectionCheckmark != null) {
					selectionCheckmark.SetActive (false);
				}

				var agArray = GameObjectExtensions.FindChildrenByNameStart (elem.obj, "AssignedGem");
				agArray.forEach (ag => ag.SetActive (false));

				var ftArray = GameObjectExtensions.FindChildrenByNameStart (elem.obj, "LoadoutSelectionOutline");
				ftArray.forEach (o => {
					o.SetActive (true);

					var sr = o.GetComponent<SpriteRenderer> ();
					sr.color = new Color (0.5294118f, 1f, 0.49411765f, 1);

					var tween = LeanTween.value (elem.obj, 1, 0, 1f).setEase (LeanTweenType.easeInOutSine).setLoopPingPong ().setOnUpdate ((f) => {
						sr.color = sr.color.withAlpha (f);
					});
				});

				//copy GO and name to clone
				loadoutClones [counter].power = elem.power;
				loadoutClones [counter].obj = elem.obj;
				counter++;

				//preselect given powers
				//foreach fix in level:
				if (currentLevel.fixedPowers.Contains (elem.power)) {
					onLoadoutClick (elem.power);
				}
			});

			//cleanup arrray (debug)
			loadoutClones = loadoutClones.filter (cl => cl.obj != null);

			//show loadout stuff
			uiLoadoutPanel.SetActive (true);
			uiLoadoutSelectionText.gameObject.SetActive (true);
			var selectText = Localization.localize ("@loadout.selection.text@").Replace ("{{x}}", "" + currentLevel.amountChoosablePowers);
			selectText = UILevelCompletion.resolveTextSize (selectText, 30);
			uiLoadoutSelectionText.text = selectText;

			//LEVEL GOAL
			String goalText = Localization.localize ("game.ui.loadoutselection.levelgoal");
			goalText = goalText + " " + Localization.localize ("gamemodes." + currentLevel.gameMode.ToString ().ToLower () + ".description");
			goalText = goalText.Replace ("{{minimumAmountMatchesNeeded}}", "" + currentLevel.star1);
			goalText = goalText.Replace ("{{timelimit}}", "" + currentLevel.maximumTimeToFinish);
			goalText = UILevelCompletion.resolveTextSize (goalText, 35); 
			uiGameModeText.text = goalText;
			uiGameModeText.gameObject.SetActive (true);

			//indicator since not all powers has been choosen
			startLoadoutPanelCooldown ();
		}
	}

	public void loadoutPanelToFull (bool withCooldown)
	{
		//kill existing animations
		LeanTween.cancel (uiLoadoutPanel.gameObject);

		// The fade time grows with the distance left to full alpha. For example, alpha 0.5 gives
		// 0.6 seconds.
		LeanTween.value (uiLoadoutPanel.gameObject,
			uiLoadoutPanel.GetComponent<Image> ().color.a,
			1,
			1 - uiLoadoutPanel.GetComponent<Image> ().color.a + 0.1f).setEase (LeanTweenType.easeInOutSine).setOnUpdate ((f) => {
			uiLoadoutPanel.GetComponent<Image> ().color = uiLoadoutPanel.GetComponent<Image> ().color.withAlpha (f);
		}).setOnComplete(() => {
			if (withCooldown) {
				startLoadoutPanelCooldown ();
			}
		});
	}

	public void startLoadoutPanelCooldown ()
	{
		//kill existing animations
		LeanTween.cancel (uiLoadoutPanel.gameObject);

		// Waits cooldownTime, then fades the panel to 0.85 alpha over 4 seconds.
		LeanTween.value (uiLoadoutPanel.gameObject, 0, 1, this.cooldownTime).setOnComplete (() => {
			LeanTween.value (uiLoadoutPanel.gameObject, 1, 0.85f, 4).setEase (LeanTweenType.easeInOutCubic).setOnUpdate ((f) => {
				uiLoadoutPanel.GetComponent<Image> ().color = uiLoadoutPanel.GetComponent<Image> ().color.withAlpha (f);
			});
		});
	}

	/// <summary>
	/// is called when user presses the "Start!"-button on loadout
	/// </summary>
	public void onLoadOutFinishClick ()
	{
		//start the game gameState-wise
		savePowersInLevel ();
		EventController.submitEvent (new StartGameEvent (currentLevel));
		gameState = UIGameState.Playing;

		//hide panel
		uiLoadoutPanel.SetActive (false);
		uiStartGameButton.SetActive (false);
		uiLoadoutSelectionText.gameObject.SetActive (false);
		uiGameModeText.gameObject.SetActive (false);

		//turn off cooldown
		loadoutClones.forEach (c => {
			if (c.obj == null) {
				return;
			}
			
			LeanTween.cancel (c.obj);

			var ftArray = GameObjectExtensions.FindChildrenByNameStart (c.obj, "LoadoutSelectionOutline");
			ftArray.forEach (o => {
				o.SetActive (false);
			});

		});
	}

	public void debugAutoWin ()
	{
		Debug.Log ("[Cheat] game won");
		gameController.m_ForceWin = true;
		gameController.checkMatchesNextTick = true;
	}

	/// <summary>
	/// Returns false, and preselects every allowed unlocked power, when the free choices cover all
	/// unlocked powers. The first check leaves Rotate3 and Rotate4 out of the count. The second
	/// check counts all unlocked powers.
	/// </summary>
	public bool shouldShowLoadoutSelection ()
	{
		var shouldBeShown = false;

		var amountUnlockedPowers = PowerManager.getUnlockedPowers ().Count;
		// rotate 3 and rotate 4 do not count because they can not be chosen freely or at all
		amountUnlockedPowers -= PowerManager.getUnlockedPowers ().Contains ("rotate3") ? 1 : 0;
		amountUnlockedPowers -= PowerManager.getUnlockedPowers ().Contains ("rotate4") ? 1 : 0;

		if (currentLevel.amountChoosablePowers > 0) {
			shouldBeShown = true;
		}

		if (shouldBeShown && currentLevel.amountChoosablePowers >= amountUnlockedPowers - currentLevel.fixedPowers.Length) {
			loadoutClones = new PowerUpObjects[powerObjects.Length];
			for (var i = 0; i < loadoutClones.Length; i++) {
				loadoutClones [i] = new PowerUpObjects ();
				loadoutClones [i].power = powerObjects [i].power;
				loadoutClones [i].isSelected = !currentLevel.forbiddenPowers.Contains (loadoutClones [i].power) && !PowerManager.isLocked (loadoutClones [i].power);
			}
			shouldBeShown = false;
			return shouldBeShown;
		}

		if (currentLevel.amountChoosablePowers >= PowerManager.getUnlockedPowers ().Count - currentLevel.fixedPowers.Length) {
			loadoutClones = new PowerUpObjects[powerObjects.Length];
			for (var i = 0; i < loadoutClones.Length; i++) {
				loadoutClones [i] = new PowerUpObjects ();
				loadoutClones [i].power = powerObjects [i].power;
				loadoutClones [i].isSelected = !currentLevel.forbiddenPowers.Contains (loadoutClones [i].power) && !PowerManager.isLocked (loadoutClones [i].power);
			}
			shouldBeShown = false;
		}

		return shouldBeShown;
	}

	/// <summary>
	/// With no free choices, only the fixed powers are used. Otherwise the selected clones are
	/// returned, and these already include the fixed powers.
	/// </summary>
	private PowerType[] getSelectedPowers ()
	{
		if (currentLevel.amountChoosablePowers <= 0) {
			return new List<PowerType> (currentLevel.fixedPowers).ToArray ();
		}

		List<PowerType> finalPowers = new List<PowerType> ();
		loadoutClones.forEach (c => {
			if (c.isSelected) {
				finalPowers.Add (c.power);
			}
		});

		return finalPowers.ToArray ();
	}

	#region highlighting last-selected gem
	/// <summary>
	/// Drops the selection when the game leaves Playing, or when the selected gem's row or column
	/// no longer match the ones recorded when it was picked, for example after the gem has moved.
	/// Assigning null through the property calls this method again. That nested call finds the gem
	/// null and only hides the highlight, so the recursion stops after one level.
	/// </summary>
	private void UpdateSelectedGemHighlight() {
		if (lastTouchedGem != null) {
			if (gameState != UIGameState.Playing) {
				lastTouchedGem = null;
			} else if (_lastTouchRow != lastTouchedGem.row) {
				lastTouchedGem = null;
			} else if (_lastTouchCol != lastTouchedGem.column) {
				lastTouchedGem = null;
			}
		}
		if (lastTouchedGem == null) {
			selectedHighlight.SetActive(false);
		} else {
			GameObject go = selectedHighlight;
			go.SetActive (true);
			go.transform.position = lastTouchedGem.HomePosition;
		}
	}
	#endregion highlighting last-selected gem
}

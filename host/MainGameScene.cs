// The "MainGame" scene: MainGameScreen with FEManager, Match3Input, the board view and its
// prefabs, the power buttons, the pause, win and lose panels, the ink-splash transition.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

public static class MainGameScene {
	static readonly (PowerType power, string name)[] powers = {
		(PowerType.Hammer, "Hammer"), (PowerType.Frenzy, "Frenzy"), (PowerType.Rotate2, "Rotate2"), (PowerType.Rotate3, "Rotate3"),
		(PowerType.Rotate4, "Rotate4"), (PowerType.SlideRow, "SlideRow"), (PowerType.SlideColumn, "SlideColumn"), (PowerType.SlidePuzzle, "SlidePuzzle"),
	};

	public static void Build() {
		Common.Camera(new Vector3(-355, 65, -1000), 760);
		Common.EventSystem();
		Common.Audio();
		Common.InkSplash();
		Obj("VFX").Add<VFXSystem>();

		GameObject root = Obj("MainGameScreen");
		MainGameScreen screen = root.AddComponent<MainGameScreen>();
		screen.gamePlayProperties = Settings<GamePlayProperties>("GamePlayProperties");
		screen.frontendProperties = Settings<FrontEndProperties>("FrontEndProperties");
		screen.artifactMappings = Settings<ArtifactMappings>("ArtifactMappings");
		screen.generalPrefabMapping = Settings<PrefabMapping>("GeneralPrefabMapping");
		screen.storeItems = Settings<StoreItemEditor>("StoreItems");
		root.Add<Match3Touchable>();
		root.Add<Match3Input>().m_DefaultHandler = root.GetComponent<Match3Touchable>();
		root.Add<Match3Utility>();

		GameObject boardObj = root.Child("Board");
		UIBoard board = boardObj.Add<UIBoard>();
		board.tilePrefab = (GameObject)Resources.Load("Prefabs/Board/Tile", typeof(GameObject));
		board.gemMappings = Settings<PrefabMapping>("GemPrefabMapping");
		screen.board = board;

		screen.m_FXRoot = root.Child("FXRoot", typeof(Animation));
		screen.uiMainCanvas = root.Child("Canvas", typeof(Canvas)).GetComponent<Canvas>();
		GameObject canvas = screen.uiMainCanvas.gameObject;
		canvas.Label("Level No.");
		canvas.Button("PauseButton", screen.onPauseButtonClick);
		canvas.Button("HintButton", screen.onShowHintClick);
		screen.uiLevelNoTextPauseMenu = canvas.Label("LevelNoPauseMenu");
		screen.uiWalletContainer = canvas.Child("WalletContainer").AddComponent<UISlideablePanel>();
		screen.uiWalletContainer.gameObject.Label("Amount");
		screen.movesCover = canvas.Child("MovesCover");
		screen.movesCover.Label("MovesText");
		screen.movesCover.SetActive(false);
		screen.uiLooseText = canvas.Child("LooseText", typeof(Image));
		screen.uiLooseText.Child("LocalizationAlternative", typeof(Text)).SetActive(false);
		screen.uiLooseText.SetActive(false);
		screen.timeFreezeText = canvas.Child("TimeFreezeText", typeof(SpriteRenderer)).AddComponent<UITimeFreezeText>();
		screen.timeFreezeText.gameObject.SetActive(false);
		screen.uiLoadoutPanel = canvas.Child("LoadoutPanel", typeof(Image));
		screen.uiLoadoutPanel.SetActive(false);
		screen.uiStartGameButton = canvas.Button("StartGameButton", screen.onLoadOutFinishClick).gameObject;
		screen.uiStartGameButton.SetActive(false);
		canvas.Label("Score").gameObject.AddComponent<UIAnalogScore>().listenToScore = true;
		UIStarsBar starsBar = canvas.Child("StarsBar").Add<UIStarsBar>();
		starsBar.stars = new[] { starsBar.gameObject.Child("Star1"), starsBar.gameObject.Child("Star2"), starsBar.gameObject.Child("Star3") };
		starsBar.starMeter = starsBar.gameObject.Child("StarMeter").Add<UIProgressBar>();
		starsBar.starMeter.liquid.Child("Liquid", typeof(MeshRenderer));
		root.Child("polySurface519", typeof(Animator));
		UICascadeText cascade = canvas.Child("CascadeText").Add<UICascadeText>();
		cascade.renderedSprite.AddComponent<SpriteRenderer>();
		cascade.texts = new Sprite[screen.frontendProperties.cascadeGemsNeeded.Length];
		for (int i = 0; i < cascade.texts.Length; i++) cascade.texts[i] = Resources.Load<Sprite>("UI/cascade/text" + (i + 1));
		Fill(screen);

		// The board's intro: the queue waits while the board comes in, then the loadout shows.
		UIAnimationQueue intro = root.Child("IntroAnimation").AddComponent<UIAnimationQueue>();
		intro.tutorialType = TutorialType.IntroAnimation;
		intro.animationItems = new[] { new AnimationQueueItem { type = AnimationItemType.Wait, waitTime = 2f, description = "board comes in" } };
		screen.uiIntroAnimation = intro;

		// The power buttons stand in a column right of the board.
		GameObject powerRoot = root.Child("Powers");
		var objects = new MainGameScreen.PowerUpObjects[powers.Length];
		for (int i = 0; i < powers.Length; i++) {
			GameObject button = PowerButton(powerRoot, powers[i].power, powers[i].name, screen);
			button.transform.position = new Vector3(520, 640 - i * 160, 0);
			objects[i] = new MainGameScreen.PowerUpObjects { power = powers[i].power, obj = button };
		}
		screen.powerObjects = objects;

		GameObject fe = Obj("FEManager");
		FEManager manager = fe.AddComponent<FEManager>();
		GameObject pause = fe.Child("PauseMenu");
		PauseMenu pauseMenu = pause.Add<PauseMenu>();
		pauseMenu.m_Buttons = new[] { pause.Child("QuitButton"), pause.Child("RestartButton"), pause.Child("ResumeButton") };
		for (int i = 0; i < 3; i++) { int index = i; pauseMenu.m_Buttons[i].AddComponent<Button>().onClick.AddListener(() => pauseMenu.OnSelectButton(index)); }
		GameObject lost = fe.Child("ReplayLostLevelMenu");
		lost.Label("Cause");
		lost.Button("RestartButton", screen.onButtonRestartClick);
		lost.Button("MapButton", screen.onButtonMapScreenClick);
		manager.m_Screens = new[] { fe.Child("MapScreenPanel"), fe.Child("LevelSelectPanel"), pause, fe.Child("WinMenu"), fe.Child("Unused"), lost };
		foreach (GameObject s in manager.m_Screens) s.SetActive(false);

		GameObject summary = Obj("GameSummary");
		screen.gameSummary = summary.Add<UILevelCompletion>();
		screen.gameSummary.artifactMappings = screen.artifactMappings;
		screen.gameSummary.cardTemplates = Common.CardTemplates(summary);
		screen.gameSummary.lostGemInWallet = screen.uiWalletContainer.gameObject.Child("LostGem");
		screen.gameSummary.lightRaysBehindCards.Child("Rays_2");
		screen.gameSummary.lightRaysBehindCards.Child("Rays_3");

		Tutorials(screen, canvas);
	}

	/// <summary>
	/// A power's button: its object, progress bar and the project's button component. The rotate
	/// buttons and the slide rails are turned as the power panel's model is, Euler(90, 180, 0): local
	/// x runs to the left of the screen, local z down it and local y toward the camera. Those are the
	/// axes the rotate gear (-dx, 150, -dy) and the slide buttons (x for a column, z for a row) are
	/// moved along, so they follow the finger.
	/// </summary>
	static GameObject PowerButton(GameObject parent, PowerType power, string name, MainGameScreen screen) {
		Quaternion panel = Quaternion.Euler(90, 180, 0);
		bool slides = power == PowerType.SlideRow || power == PowerType.SlideColumn;
		GameObject obj = (slides ? SlideRail(parent, power, name, screen.board, panel) : parent).Child(name);
		obj.Child("Mesh", typeof(MeshRenderer));
		obj.Child("LoadoutSelectionCheckmark").SetActive(false);
		obj.Child("LoadoutSelectionOutline", typeof(SpriteRenderer)).SetActive(false);
		UIProgressBar bar = obj.Child("ProgressBar").Add<UIProgressBar>();
		bar.statusLED = bar.gameObject.Child("LED").AddComponent<UIStatusLED>();
		bar.statusLED.gameObject.Child("Point light 1", typeof(Light)).AddComponent<LightOnOffAnimScript>();
		bar.liquid.Child("Liquid", typeof(MeshRenderer));
		bool turned = slides || power == PowerType.Rotate2 || power == PowerType.Rotate3 || power == PowerType.Rotate4;
		if (turned && !slides) obj.transform.rotation = panel;
		// 140 wide and high on the screen, whichever way the button is turned.
		obj.AddComponent<BoxCollider>().size = turned ? new Vector3(140, 10, 140) : new Vector3(140, 140, 10);
		obj.AddComponent<Match3Touchable>();
		switch (power) {
			case PowerType.Hammer:
				UIHammerButton hammer = obj.Add<UIHammerButton>();
				hammer.progressBar = bar;
				// The screen looks the hammer's animator up by the name "Hammer", which is this object's.
				obj.AddComponent<Animator>();
				obj.Child("HammerMoveable");
				obj.Child("CFXM2_HammerGlassHit").SetActive(false);
				obj.Child("polySurface492");
				obj.Child("CFXM3_HammerActiveAura").SetActive(false);
				obj.GetComponent<Match3Touchable>().enabled = false;
				obj.Button("HammerButton", screen.onHammerButtonClick);
				break;
			case PowerType.Frenzy:
				obj.Add<UIFrenzyPower>().progressBar = bar;
				break;
			case PowerType.Rotate2: case PowerType.Rotate3: case PowerType.Rotate4:
				UIRotatePowerButton rotate = obj.Add<UIRotatePowerButton>();
				rotate.powerType = power; rotate.progressBar = bar;
				rotate.outerGear.AddComponent<Animator>();
				rotate.innerGear.Child("ScalingObject", typeof(MeshRenderer));
				// The two bars that extend while the area is turned.
				obj.Child("pCube13", typeof(Animator));
				obj.Child("pCube14", typeof(Animator));
				rotate.boardSelectorPrefab = (UIBoardSelector)Resources.Load("Prefabs/Board/BoardSelector", typeof(UIBoardSelector));
				break;
			case PowerType.SlideRow: case PowerType.SlideColumn:
				UISlidePowerButton slide = obj.Add<UISlidePowerButton>();
				slide.powerType = power; slide.progressBar = bar;
				slide.selectorPrefab = (UIBoardSelector)Resources.Load("Prefabs/Board/BoardSelector", typeof(UIBoardSelector));
				// The button travels the board's height (row) or width (column): where it stops is
				// the line chosen.
				slide.borders.moveMin = 0;
				slide.borders.moveMax = Mathf.RoundToInt(power == PowerType.SlideRow ? 8 * screen.board.cellSize.y : 8 * screen.board.cellSize.x);
				break;
			case PowerType.SlidePuzzle:
				UISlidePuzzleSwitch sw = obj.Add<UISlidePuzzleSwitch>();
				sw.progressBar = bar;
				break;
		}
		return obj;
	}

	/// <summary>
	/// The rail a slide button rests on: a game start puts the button back at the rail's origin.
	/// The row rail stands left of the board at its top edge, the column rail under the board at its
	/// left edge, so a drag from the button to a cell stops the button at that cell's row or column.
	/// </summary>
	static GameObject SlideRail(GameObject parent, PowerType power, string name, UIBoard board, Quaternion panel) {
		GameObject rail = parent.Child(name + "Rail");
		Vector3 topLeft = board.GetPositionFor(0, 0) + new Vector3(-board.cellSize.x, board.cellSize.y) / 2;
		rail.transform.position = power == PowerType.SlideRow
			? topLeft + new Vector3(-100, 0, 0)
			: topLeft + new Vector3(0, -8 * board.cellSize.y - 30, 0);
		rail.transform.rotation = panel;
		return rail;
	}
	#region tutorials
	// The tutorial levels' queues (MainGameScreen.tutorials, one per power a tutorial level names
	// as its first fixed power), the panel their texts go to, and the Localization the texts need.

	/// <summary>A tutorial item's area: board rows and columns counted from 1, as the queue items count.</summary>
	struct Cells { public int row1, col1, row2, col2; }

	/// <summary>The swap every tutorial board is won with: the gem at row 5, column 4 up one.</summary>
	static readonly Cells swapArea = new Cells { row1 = 4, col1 = 4, row2 = 5, col2 = 4 };

	static void Tutorials(MainGameScreen screen, GameObject canvas) {
		Obj("Localization").AddComponent<Localization>().localesJSON = Resources.Load<TextAsset>("locales");

		GameObject panel = canvas.Child("TutorialPanel", typeof(CanvasGroup));
		Text text = panel.Label("TutorialText");
		Text hint = panel.Label("HintText");
		panel.SetActive(false);

		GameObject root = screen.gameObject.Child("Tutorials");
		GameObject frenzyButton = Array.Find(screen.powerObjects, p => p.power == PowerType.Frenzy).obj;
		frenzyButton.Get<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Pulse", length = 1f } } };

		var intro = new (TutorialType type, string power)[] {
			(TutorialType.TutorialRotate2, "rotate2"), (TutorialType.TutorialSlideRow, "sliderow"), (TutorialType.TutorialSlidePuzzle, "slidepuzzle"),
			(TutorialType.TutorialFrenzy, "frenzy"), (TutorialType.TutorialHammer, "hammer"),
		};
		var queues = new UIAnimationQueue[intro.Length];
		for (int i = 0; i < intro.Length; i++) {
			UIAnimationQueue queue = root.Child("Tutorial" + intro[i].power).AddComponent<UIAnimationQueue>();
			queue.tutorialType = intro[i].type;
			var items = new System.Collections.Generic.List<AnimationQueueItem> {
				Item(AnimationItemType.EnableGameObject, "panel shows", x => x.enablingGameObject = new[] { panel }),
				Item(AnimationItemType.Fade, "panel fades in", x => { x.imagesForFading = new[] { panel }; x.imageFadeType = FadeType.FadeIn; x.slideTime = 0.3f; }),
				Item(AnimationItemType.SetText, "what the power does", x => { x.text = "@tutorial." + intro[i].power + ".intro@"; x.textObject = text; }),
				Item(AnimationItemType.SetText, "touch to go on", x => { x.text = "@tutorial.continue@"; x.textObject = hint; }),
				Item(AnimationItemType.WaitForInteraction, "wait for a touch", x => x.waitForInteractionType = InteractionType.WaitForButtonPress),
				Item(AnimationItemType.SetText, "hint goes", x => { x.text = ""; x.textObject = hint; }),
			};
			if (intro[i].type == TutorialType.TutorialFrenzy) items.AddRange(FrenzySteps(text, frenzyButton, root));
			items.AddRange(new[] {
				Item(AnimationItemType.SetText, "ask for the swap", x => { x.text = "@tutorial.swap@"; x.textObject = text; }),
				Item(AnimationItemType.HighlightArea, "mark the swap", x => { x.highlightAction = AnimationQueueItem.HighlightAction.Highlight; Area(x, swapArea); }),
				Item(AnimationItemType.WaitForInteraction, "wait for the swap", x => { x.waitForInteractionType = InteractionType.SwapGem; Area(x, swapArea); }),
				Item(AnimationItemType.HighlightArea, "unmark", x => x.highlightAction = AnimationQueueItem.HighlightAction.DisableHighlight),
				Item(AnimationItemType.SetText, "praise", x => { x.text = "@tutorial.done@"; x.textObject = text; }),
				Item(AnimationItemType.Wait, "read", x => x.waitTime = 2f),
				Item(AnimationItemType.DisableGameObject, "panel hides", x => x.enablingGameObject = new[] { panel }),
			});
			queue.animationItems = items.ToArray();
			queues[i] = queue;
		}
		screen.tutorials = queues;
	}

	/// <summary>Frenzy: the button pulses and the queue waits until the player starts the power.</summary>
	static AnimationQueueItem[] FrenzySteps(Text text, GameObject frenzyButton, GameObject root) {
		return new[] {
			Item(AnimationItemType.SetText, "ask for the power", x => { x.text = "@tutorial.frenzy.use@"; x.textObject = text; }),
			Item(AnimationItemType.Animation, "button pulses", x => { x.animationClip = frenzyButton.GetComponent<Animator>(); x.animationStates = new[] { "Pulse" }; x.waitForAnimationToFinish = false; }),
			Item(AnimationItemType.WaitForInteraction, "wait for the power", x => { x.waitForInteractionType = InteractionType.PowerActivation; x.powerActivationWait = PowerType.Frenzy; Area(x, swapArea); }),
		};
	}

	/// <summary>The running tutorial's text as the player sees it, or null when none shows.</summary>
	public static string TutorialText() {
		GameObject panel = Find("TutorialPanel");
		return panel == null || !panel.activeInHierarchy ? null : string.Join("  ", panel.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""));
	}

	/// <summary>The level completion summary while it runs: stars, the cards dropped so far, the wallet, the next level.</summary>
	public static string SummaryText() {
		MainGameScreen screen = MainGameScreen.Instance;
		if (screen == null || !screen.gameSummary.isRunning()) return null;
		string[] cards = screen.gameSummary.gameObject.FindChildrenByNameStart("falldown_card_").Where(c => c.activeInHierarchy)
			.Select(c => c.FindChildByName("CardTitle").GetComponent<Text>().text).ToArray();
		LevelInfo next = LevelManager.getLevelInfo(MainGameScreen.currentLevel.location, MainGameScreen.currentLevel.number + 1);
		return "stars " + GameController.player.currentStars + "  cards: " + (cards.Length == 0 ? "none yet" : string.Join(", ", cards))
			+ "  wallet " + screen.uiWalletContainer.gameObject.FindChildByName("Amount").GetComponent<Text>().text
			+ "  next: " + (next == null ? "none" : next.location + " level " + (next.levelNumber + 1) + (next.isLocked ? " locked" : " open"));
	}

	/// <summary>The loadout panel while it is open: what it asks, the goal, the powers offered (* chosen), the start button.</summary>
	public static string LoadoutText() {
		MainGameScreen screen = MainGameScreen.Instance;
		if (screen == null || !screen.uiLoadoutPanel.activeSelf) return null;
		var offered = screen.powerObjects.Where(p => p.obj.FindChildByName("LoadoutSelectionOutline").activeSelf)
			.Select(p => p.obj.name + (p.obj.FindChildByName("LoadoutSelectionCheckmark").activeSelf ? "*" : ""));
		return screen.uiLoadoutSelectionText.text + "  " + screen.uiGameModeText.text + "  powers: " + string.Join(" ", offered)
			+ (screen.uiStartGameButton.activeSelf ? "  [StartGameButton]" : "");
	}

	static AnimationQueueItem Item(AnimationItemType type, string description, Action<AnimationQueueItem> set) {
		var item = new AnimationQueueItem { type = type, description = description };
		set(item);
		return item;
	}

	static void Area(AnimationQueueItem item, Cells c) {
		item.startX = c.col1; item.startY = c.row1; item.endX = c.col2; item.endY = c.row2;
	}

	#endregion
}

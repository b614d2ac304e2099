// The "MainGame" scene: MainGameScreen with FEManager, Match3Input, the board view and its
// prefabs, the power buttons, the pause, win and lose panels, the ink-splash transition.
using System;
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
		screen.timeFreezeText = canvas.Child("TimeFreezeText", typeof(Text)).AddComponent<UITimeFreezeText>();
		screen.timeFreezeText.gameObject.SetActive(false);
		screen.uiLoadoutPanel = canvas.Child("LoadoutPanel");
		screen.uiLoadoutPanel.SetActive(false);
		screen.uiStartGameButton = canvas.Button("StartGameButton", screen.onLoadOutFinishClick).gameObject;
		screen.uiStartGameButton.SetActive(false);
		canvas.Label("Score").gameObject.AddComponent<UIAnalogScore>().listenToScore = true;
		Fill(screen);

		GameObject powerRoot = root.Child("Powers");
		var objects = new MainGameScreen.PowerUpObjects[powers.Length];
		for (int i = 0; i < powers.Length; i++) {
			objects[i] = new MainGameScreen.PowerUpObjects { power = powers[i].power, obj = PowerButton(powerRoot, powers[i].power, powers[i].name, screen) };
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
	}

	/// <summary>A power's button: its object, progress bar and the project's button component.</summary>
	static GameObject PowerButton(GameObject parent, PowerType power, string name, MainGameScreen screen) {
		GameObject obj = parent.Child(name);
		obj.Child("Mesh", typeof(MeshRenderer));
		obj.Child("LoadoutSelectionCheckmark").SetActive(false);
		obj.Child("LoadoutSelectionOutline", typeof(SpriteRenderer)).SetActive(false);
		UIProgressBar bar = obj.Child("ProgressBar").Add<UIProgressBar>();
		bar.statusLED = bar.gameObject.Child("LED").AddComponent<UIStatusLED>();
		bar.statusLED.gameObject.Child("Point light 1", typeof(Light)).AddComponent<LightOnOffAnimScript>();
		bar.liquid.Child("Liquid", typeof(MeshRenderer));
		obj.AddComponent<BoxCollider>();
		obj.AddComponent<Match3Touchable>();
		switch (power) {
			case PowerType.Hammer:
				UIHammerButton hammer = obj.Add<UIHammerButton>();
				hammer.progressBar = bar;
				GameObject h = obj.Child("Hammer", typeof(Animator));
				h.Child("HammerMoveable");
				h.Child("CFXM2_HammerGlassHit").SetActive(false);
				h.Child("polySurface492");
				h.Child("CFXM3_HammerActiveAura").SetActive(false);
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
				rotate.boardSelectorPrefab = (UIBoardSelector)Resources.Load("Prefabs/Board/BoardSelector", typeof(UIBoardSelector));
				break;
			case PowerType.SlideRow: case PowerType.SlideColumn:
				UISlidePowerButton slide = obj.Add<UISlidePowerButton>();
				slide.powerType = power; slide.progressBar = bar;
				slide.selectorPrefab = (UIBoardSelector)Resources.Load("Prefabs/Board/BoardSelector", typeof(UIBoardSelector));
				break;
			case PowerType.SlidePuzzle:
				UISlidePuzzleSwitch sw = obj.Add<UISlidePuzzleSwitch>();
				sw.progressBar = bar;
				break;
		}
		return obj;
	}
}

// The "MapScreen" scene: MapScreen with its camera controller and camera targets, the locations
// with their nodes, scrolls, locks and road, the node-base prefab with its three info panels, the
// card pile, the tutorials, the HUD (welcome, name entry, exit and tutorial panels), the settings
// panel with the cheats and the profiles panel, the card collection with its carousel camera, the
// store (StorePanel) and the ink-splash transition.
//
// The map lies on the ground plane (x, z) around the origin; the cameras look down at it from the
// angle the camera controller gives a node, wide enough to see the whole map.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static SceneKit;

public static class MapScene {
	/// <summary>The angle MapScreenCameraController gives the camera over a node.</summary>
	static readonly Quaternion View = Quaternion.Euler(60.73082f, 353.3978f, 0f);
	const float CameraSize = 250f;
	const string NodeBasePath = "Map/NodeBase";

	static readonly Vector3 CardPilePosition = new Vector3(160, 0, 80);
	static readonly Vector3 StorePosition = new Vector3(-450, 0, 0);
	static readonly Vector3 CardCollectionPosition = new Vector3(0, 0, 5000);

	public static void Build() {
		Common.EventSystem();
		Common.Audio();
		NodeBasePrefab();
		InkSplashEffect ink = InkSplash();
		GamePlayProperties props = Settings<GamePlayProperties>("GamePlayProperties");

		Camera animationCamera = MapCamera("AnimationCamera");
		Camera interactiveCamera = MapCamera("InteractiveCamera");
		BlurOptimizedCustom blur = interactiveCamera.gameObject.AddComponent<BlurOptimizedCustom>();
		blur.enabled = false;
		interactiveCamera.gameObject.SetActive(false);

		GameObject root = Obj("MapScreen");
		// The road wakes before the map, which shapes it while it wakes.
		MapRoad road = root.Child("Road").AddComponent<MapRoad>();
		MapScreen screen = root.AddComponent<MapScreen>();
		screen.road = road;
		screen.gamePlayProperties = props;
		screen.frontendProperties = Settings<FrontEndProperties>("FrontEndProperties");
		screen.animationCamera = animationCamera;
		screen.interactiveCamera = interactiveCamera;
		screen.inkSplashEffectObject = ink.gameObject;
		screen.mapPlane = root.Child("MapPlane", typeof(MeshRenderer));
		screen.audioSource = Obj("MapAudio", null, typeof(AudioSource)).GetComponent<AudioSource>();
		screen.cameraOverviewTransform = root.Child("Overview").transform;
		screen.shopMapBoundaryX = -250;
		screen.sceneQualitySetting = Obj("SceneQuality").AddComponent<SceneQualitySetting>();

		GameObject cardPile = root.Child("LastUnlockedCard", typeof(MeshRenderer));
		cardPile.AddComponent<BoxCollider>().size = new Vector3(40, 10, 60);
		cardPile.transform.localPosition = CardPilePosition;

		Locations(root, screen, props);

		root.AddComponent<MapScreenCameraController>().targetTransforms = new[] {
			CameraTarget(root, MapScreenCameraController.CameraTargets.Overview, Vector3.zero),
			CameraTarget(root, MapScreenCameraController.CameraTargets.Store, StorePosition),
			CameraTarget(root, MapScreenCameraController.CameraTargets.CardPile, CardPilePosition),
			CameraTarget(root, MapScreenCameraController.CameraTargets.LocationSelection, new Vector3(0, 0, 140)),
		};

		GameObject hud = Obj("HUD", null, typeof(Canvas));
		screen.hudObject = hud;
		hud.Button("SettingsButton", screen.openSettings);
		hud.Button("LocationsButton", screen.goToLocationSelection);
		screen.welcomePanel = WelcomePanel(hud);
		screen.wantToExitPanel = hud.Child("WantToExitPanel");
		screen.wantToExitPanel.Button("ExitButton", screen.onExitClick);
		screen.wantToExitPanel.Button("StayButton", screen.onStayClick);
		screen.wantToExitPanel.SetActive(false);
		screen.wantToPlayTutorial = hud.Child("WantToPlayTutorial");
		screen.wantToPlayTutorial.SetActive(false);
		screen.levelWorkAroundFixPanel = hud.Child("LevelWorkAroundFixPanel");
		screen.levelWorkAroundFixPanel.Button("WipeoutButton", screen.onWorkaroundWipeoutDBClick);
		screen.levelWorkAroundFixPanel.SetActive(false);
		NewStoreItemMark(hud);

		screen.cardCarousel = CardCollection(cardPile, blur);
		screen.tutorials = Tutorials(root, hud, screen, animationCamera, interactiveCamera);

		GameObject notScaled = Obj("NotScaledCanvas", null, typeof(Canvas));
		screen.notScaledCanvas = notScaled.GetComponent<Canvas>();
		screen.settingsPanel = SettingsPanel(notScaled, screen);
		screen.developerTools = screen.settingsPanel.FindChildByName("DeveloperTools");
		screen.profilePanel = ProfilesPanel(notScaled);

		StorePanel.Build(root);
	}

	// ------------------------------------------------------------------ cameras and transition

	/// <summary>A map camera over the origin, at the node angle.</summary>
	static Camera MapCamera(string name) {
		Camera cam = Common.Camera(Vector3.zero, CameraSize);
		cam.name = name;
		cam.transform.rotation = View;
		cam.transform.position = -(View * Vector3.forward) * 100f;
		return cam;
	}

	static MapScreenCameraController.CameraTargetTransform CameraTarget(GameObject root, MapScreenCameraController.CameraTargets target, Vector3 at) {
		GameObject go = root.FindChildByName("CameraTargets") ?? root.Child("CameraTargets");
		Transform t = go.Child(target.ToString()).transform;
		t.position = at;
		t.rotation = View;
		return new MapScreenCameraController.CameraTargetTransform { target = target, positionAndRotation = t };
	}

	/// <summary>The ink splash, with the level panel it shows when leaving the map for a level.</summary>
	static InkSplashEffect InkSplash() {
		InkSplashEffect ink = Common.InkSplash();
		ink.isFromMapScreen = true;
		GameObject panel = ink.levelInfoPanel.gameObject;
		panel.Child("GameModeName", typeof(TextMesh));
		panel.Child("GameModeDesc", typeof(TextMesh));
		ink.node = panel.Child("Node").Add<MapNodeBase>();
		panel.SetActive(false);
		return ink;
	}

	// ------------------------------------------------------------------ locations, nodes, road

	/// <summary>
	/// One MapLocation per location of the game-play properties (the tutorial levels have none),
	/// with one node per level in a zigzag, its scroll on the location-selection row and the
	/// scroll's lock and finished marks.
	/// </summary>
	static void Locations(GameObject root, MapScreen screen, GamePlayProperties props) {
		GamePlayProperties.Location[] locations = props.Locations.Where(l => l.name.ToLower() != "tutorials" && l.name.ToLower() != "demobuild").ToArray();
		GameObject scrolls = root.Child("Scrolls");
		screen.mapLocations = new MapLocation[locations.Length];
		screen.locationLocks = new MapScreen.MapLockedObjects[locations.Length];
		for (int k = 0; k < locations.Length; k++) {
			string name = locations[k].name;
			MapLocation loc = root.Child(name).AddComponent<MapLocation>();
			loc.locationName = name;
			loc.mapTexture = Resources.Load<Texture2D>("Map/" + name);
			int count = locations[k].levels.Length;
			loc.mapNodes = new MapNode[count];
			for (int i = 0; i < count; i++) {
				GameObject node = loc.gameObject.Child("Node" + (i + 1), typeof(MeshRenderer));
				node.AddComponent<BoxCollider>().size = new Vector3(30, 10, 30);
				node.transform.localPosition = new Vector3(count == 1 ? 0 : -120 + 240f * i / (count - 1), 0, i % 2 == 0 ? -60 : -20);
				loc.mapNodes[i] = node.AddComponent<MapNode>();
			}
			GameObject scroll = scrolls.Child(name.Replace(" ", "") + "Scroll", typeof(MeshRenderer));
			scroll.AddComponent<BoxCollider>().size = new Vector3(60, 5, 40);
			scroll.transform.localPosition = new Vector3(-100 + 100 * k, 0, 140);
			loc.scrollObject = scroll;
			screen.mapLocations[k] = loc;
			screen.locationLocks[k] = new MapScreen.MapLockedObjects { locationName = name, lockObject = scroll.Child("Lock"), checkmarkObject = scroll.Child("Finished") };
		}
	}

	/// <summary>
	/// The node base the map instantiates for each node: gems, god ray, lock, power mark, level
	/// number, and the summary panel with the normal, game-summary and never-played panels, each
	/// with the buttons UINodePanel finds by ray.
	/// </summary>
	static void NodeBasePrefab() {
		if (Resources.Load(NodeBasePath, typeof(MapNodeBase)) != null) return;
		GameObject go = Prefab(NodeBasePath, typeof(Animator));
		MapNodeBase node = go.Add<MapNodeBase>();
		GameObject summary = node.nodeSummaryPanel;
		summary.transform.localPosition = new Vector3(0, 40, 50);
		UINodePanel panel = summary.AddComponent<UINodePanel>();
		panel.normalPanel = InfoPanel(summary, "NormalPanel", true, false, "PlayButton");
		panel.gameSummaryPanel = InfoPanel(summary, "GameSummaryPanel", false, false, "NextLevelButton");
		panel.neverPlayedPanel = InfoPanel(summary, "NeverPlayedPanel", false, true, "PlayButton", "LockedPlayButton");
	}

	static GameObject InfoPanel(GameObject parent, string panelName, bool normal, bool neverPlayed, params string[] buttons) {
		GameObject p = parent.Child(panelName, typeof(Canvas));
		UIInfoPanel info = p.AddComponent<UIInfoPanel>();
		info.isNormalPanel = normal;
		info.isNeverPlayedPanel = neverPlayed;
		GameObject best = p.Child("PersonalBest", typeof(SpriteRenderer));
		best.Label("Text");
		best.transform.localScale = Vector3.zero;
		info.personalBestInfo = best.AddComponent<UIFadeInOutUpgoingText>();
		Fill(info);
		foreach (string star in new[] { "GreyedOutStars", "Star1", "Star2", "Star3", "StarEmpty1", "StarEmpty2", "StarEmpty3" }) info.stars.Child(star);
		foreach (string name in buttons) {
			GameObject b = p.Child(name);
			b.AddComponent<BoxCollider>().size = new Vector3(30, 15, 15);
			b.transform.localPosition = new Vector3(0, -10, 0);
		}
		p.transform.localScale = Vector3.zero;
		p.SetActive(false);
		return p;
	}

	// ------------------------------------------------------------------ HUD

	static UIWelcomePanel WelcomePanel(GameObject hud) {
		GameObject go = hud.Child("WelcomePanel", typeof(CanvasGroup));
		UIWelcomePanel welcome = go.AddComponent<UIWelcomePanel>();
		welcome.text = go.Label("WelcomeText");
		go.SetActive(false);
		return welcome;
	}

	/// <summary>The mark that flies to the store when a level's summary tells of a new store item.</summary>
	static void NewStoreItemMark(GameObject hud) {
		GameObject go = hud.Child("NewStoreItemUnlockedText", typeof(Image));
		go.Label("LocAlt").gameObject.SetActive(false);
		UIFloatingStoreExclamationMark mark = go.AddComponent<UIFloatingStoreExclamationMark>();
		mark.targetPosition = Rect(hud, "StoreIcon", new Vector2(40, 700));
		go.GetComponent<Image>().color = new Color(1, 1, 1, 0);
	}

	/// <summary>A tutorial's panel over the map, with its text.</summary>
	static GameObject TutorialPanel(GameObject parent, string name, string text) {
		GameObject go = parent.Child(name);
		go.Label("Text", text);
		go.SetActive(false);
		return go;
	}

	// ------------------------------------------------------------------ tutorials

	/// <summary>
	/// The map's animation queues: [0] the store news after a level unlocks store items, [1] the
	/// first-visit introduction with the name entry, [2] the end of the game, then the new-location
	/// and the card-collection tutorials. The first three drop the map nodes themselves, since the
	/// map leaves that to a tutorial that runs at load.
	/// </summary>
	static UIAnimationQueue[] Tutorials(GameObject root, GameObject hud, MapScreen screen, Camera animationCamera, Camera interactiveCamera) {
		GameObject parent = root.Child("Tutorials");

		GameObject storePanel = TutorialPanel(hud, "StoreTutorialPanel", "New items are waiting in the store!");
		UIAnimationQueue store = Queue(parent, "StoreTutorial", TutorialType.IntroAnimation,
			Step(AnimationItemType.DropDownMapBases, "drop nodes"),
			new AnimationQueueItem { type = AnimationItemType.SetToSecondCamera, description = "interactive camera", cam1 = animationCamera, cam2 = interactiveCamera },
			Step(AnimationItemType.EnableGameObject, "show store news", storePanel),
			Wait(InteractionType.WaitForButtonPress, "tap"),
			Step(AnimationItemType.DisableGameObject, "hide store news", storePanel));

		UIAnimationQueue intro = parent.Child("MapIntro").AddComponent<UIAnimationQueue>();
		GameObject namePanel = EnterYourNamePanel(hud, screen, intro);
		SetItems(intro, TutorialType.GameFirstStartIntroduction,
			Step(AnimationItemType.EnableGameObject, "ask for the name", namePanel),
			Wait(InteractionType.WaitForNextButtonPress, "name entered"),
			Step(AnimationItemType.DisableGameObject, "hide name entry", namePanel),
			Step(AnimationItemType.DropDownMapBases, "drop nodes"));

		GameObject endPanel = TutorialPanel(hud, "EndOfGamePanel", "You have played every level!");
		UIAnimationQueue endOfGame = Queue(parent, "EndOfGame", TutorialType.IntroAnimation,
			Step(AnimationItemType.EnableGameObject, "show end of game", endPanel),
			Wait(InteractionType.WaitForButtonPress, "tap"),
			Step(AnimationItemType.DisableGameObject, "hide end of game", endPanel),
			Step(AnimationItemType.DropDownMapBases, "drop nodes"));

		GameObject locationPanel = TutorialPanel(hud, "NewLocationPanel", "A new location is open!");
		UIAnimationQueue newLocation = Queue(parent, "NewLocationUnlocked", TutorialType.NewLocationUnlocked,
			Step(AnimationItemType.EnableGameObject, "show new location", locationPanel),
			Wait(InteractionType.WaitForButtonPress, "tap"),
			Step(AnimationItemType.DisableGameObject, "hide new location", locationPanel),
			Step(AnimationItemType.SwitchUnlockedLocation, "go to the new location"));

		GameObject cardPanel = TutorialPanel(hud, "CardTutorialPanel", "Here are the cards you have collected.");
		UIAnimationQueue cards = parent.Child("CardCollectionTutorial").AddComponent<UIAnimationQueue>();
		Button ok = cardPanel.Child("CardTutorialOk", typeof(Image)).AddComponent<Button>();
		ok.onClick.AddListener(() => cards.onNextButtonPressed(ok.gameObject));
		SetItems(cards, TutorialType.CardCollection,
			Step(AnimationItemType.EnableGameObject, "show card help", cardPanel),
			Wait(InteractionType.WaitForNextButtonPress, "ok"),
			Step(AnimationItemType.DisableGameObject, "hide card help", cardPanel));

		return new[] { store, intro, endOfGame, newLocation, cards };
	}

	/// <summary>The name entry of the introduction: the field, and the confirm button shown once something is typed.</summary>
	static GameObject EnterYourNamePanel(GameObject hud, MapScreen screen, UIAnimationQueue intro) {
		GameObject go = hud.Child("EnterYourNamePanel");
		go.AddComponent<UIEnterYourNamePanel>().mapIntro = intro;
		InputField input = go.Child("NameInput", typeof(InputField)).GetComponent<InputField>();
		input.gameObject.AddComponent<UIAutoFocusInputField>();
		Button confirm = go.Button("ConfirmName", () => screen.confirmName(input));
		UIEnterNameButton confirmShown = confirm.gameObject.AddComponent<UIEnterNameButton>();
		input.onValueChanged.AddListener(confirmShown.textChange);
		confirm.gameObject.SetActive(false);
		go.SetActive(false);
		return go;
	}

	static UIAnimationQueue Queue(GameObject parent, string name, TutorialType type, params AnimationQueueItem[] items) {
		UIAnimationQueue queue = parent.Child(name).AddComponent<UIAnimationQueue>();
		SetItems(queue, type, items);
		return queue;
	}

	static void SetItems(UIAnimationQueue queue, TutorialType type, params AnimationQueueItem[] items) {
		queue.tutorialType = type;
		queue.animationItems = items;
	}

	static AnimationQueueItem Step(AnimationItemType type, string description, params GameObject[] objects) =>
		new AnimationQueueItem { type = type, description = description, enablingGameObject = objects };

	static AnimationQueueItem Wait(InteractionType interaction, string description) =>
		new AnimationQueueItem { type = AnimationItemType.WaitForInteraction, waitForInteractionType = interaction, description = description };

	// ------------------------------------------------------------------ card collection

	/// <summary>
	/// The card collection far off the map, seen by its own camera: the cover flow of cards made
	/// from the card templates (one per achievement kind and location) and its close button.
	/// </summary>
	static UICardCollection CardCollection(GameObject cardPile, BlurOptimizedCustom blur) {
		Camera carouselCamera = Obj("CarouselCamera", null, typeof(Camera)).GetComponent<Camera>();
		carouselCamera.orthographicSize = 300;
		carouselCamera.depth = 1;
		carouselCamera.transform.position = CardCollectionPosition - new Vector3(0, 0, 1000);

		GameObject go = Obj("CardCollection");
		go.transform.position = CardCollectionPosition;
		UICardCollection collection = go.AddComponent<UICardCollection>();
		go.AddComponent<UICoverFlow>();
		go.AddComponent<CoverFlowPanDetector>().enabled = false;
		CoverFlowTapDetector tap = go.AddComponent<CoverFlowTapDetector>();
		tap.attachedCamera = carouselCamera;
		tap.enabled = false;
		collection.artifactMappings = Settings<ArtifactMappings>("ArtifactMappings");
		collection.carouselCamera = carouselCamera;
		collection.blurredCameraEffect = blur;
		collection.newItemsAvailable = cardPile.Child("NewCardsMark");
		collection.artifactCardTemplates = Common.CardTemplates(go);
		foreach (UICardCollection.CardMapping mapping in collection.artifactCardTemplates) {
			GameObject card = mapping.template;
			card.name = "ArtifactCard_" + mapping.locationName;
			card.AddComponent<CardInfoData>();
			card.AddComponent<BoxCollider>().size = new Vector3(200, 300, 1);
			card.Child("NewItem", typeof(SpriteRenderer)).SetActive(false);
			card.Child("TokenCoin", typeof(SpriteRenderer));
			card.Child("Lightrays", typeof(SpriteRenderer));
			SnippetButton(card, "StorySnippetPrev", -80);
			SnippetButton(card, "StorySnippetNext", 80);
			GameObject numbering = card.Child("StorySnippetNumbering", typeof(TextMesh));
			numbering.transform.localPosition = new Vector3(0, -120, -1);
			numbering.SetActive(false);
		}
		go.Button("CloseCardsButton", collection.toggleCarousel).gameObject.SetActive(false);
		return collection;
	}

	static void SnippetButton(GameObject card, string name, float x) {
		GameObject b = card.Child(name, typeof(SpriteRenderer));
		b.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		b.transform.localPosition = new Vector3(x, -120, -1);
		b.SetActive(false);
	}

	// ------------------------------------------------------------------ settings and profiles

	/// <summary>
	/// The settings panel: music and sound buttons and sliders, the performance, window-mode and
	/// resolution toggles, the resolution picker, the profiles and close buttons, the blocking
	/// alpha and the developer tools with the map's cheats. Its UI sits in a screen-space canvas,
	/// where positions are screen pixels.
	/// </summary>
	static GameObject SettingsPanel(GameObject canvas, MapScreen screen) {
		GameObject go = canvas.Child("SettingsPanel");
		// The picker's Start runs before the panel's, so its first selection is not taken for a change.
		UIResolutionPicker picker = go.Child("ResolutionPicker").AddComponent<UIResolutionPicker>();
		picker.dropdown = picker.gameObject.Child("Dropdown", typeof(Dropdown)).GetComponent<Dropdown>();
		picker.dropdown.onValueChanged.AddListener(picker.OnItemChange);

		UISettingsPanel settings = go.AddComponent<UISettingsPanel>();
		settings.resolutionPicker = picker;
		settings.qualitySettings = screen.sceneQualitySetting;
		settings.sliderMusic = Slider(go, "MusicSlider", new Vector2(512, 480));
		settings.sliderSound = Slider(go, "SoundSlider", new Vector2(512, 420));
		settings.musicButton = OnOffButton(go, "MusicButton", settings.toggleMusicEnabled);
		settings.soundButton = OnOffButton(go, "SoundButton", settings.toggleSoundEnabled);
		settings.performanceToggle = Toggle(go, "PerformanceToggle", new Vector2(512, 360));
		settings.windowModeToggle = Toggle(go, "WindowModeToggle", new Vector2(512, 300));
		settings.resolutionToggle = Toggle(go, "ResolutionToggle", new Vector2(512, 240));
		GameObject alpha = canvas.Child("SettingsBlockingAlpha", typeof(Image));
		alpha.SetActive(false);
		settings.blockingAlphas = new[] { alpha };
		go.Button("ProfilesButton", screen.showProfiles);
		go.Button("CloseSettingsButton", screen.closeSettings);

		GameObject tools = go.Child("DeveloperTools");
		tools.Button("CheatResetProgress", screen.onCheatResetProgress);
		tools.Button("CheatUnlockAllLocations", screen.onUnlockAllLocations);
		tools.Button("CheatUnlock5Levels", screen.onUnlock5LevelInThisLocation);
		tools.Button("CheatGive5Gems", screen.onCheatGive5Gems);
		tools.Button("CheatUnlockStoreItem", screen.onCheatUnlockCurrentStoreItem);
		go.SetActive(false);
		return go;
	}

	static GameObject OnOffButton(GameObject parent, string name, UnityAction onClick) {
		GameObject go = parent.Button(name, onClick).gameObject;
		go.Child("ON");
		go.Child("OFF");
		return go;
	}

	/// <summary>A slider whose handle runs 100 pixels either side of its centre; pressing it starts a drag and releasing ends it.</summary>
	static UISlider Slider(GameObject parent, string name, Vector2 at) {
		RectTransform rect = Rect(parent, name, at);
		UISlider slider = rect.gameObject.AddComponent<UISlider>();
		slider.leftX = -100;
		slider.rightX = 100;
		slider.handle = Rect(rect.gameObject, "Handle", Vector2.zero, typeof(Image));
		slider.handle.sizeDelta = new Vector2(20, 20);
		slider.sliderFull = rect.gameObject.Child("Fill", typeof(Image)).GetComponent<Image>();
		PointerTrigger trigger = rect.gameObject.AddComponent<PointerTrigger>();
		trigger.target = slider;
		trigger.down = "onStartDragging";
		trigger.up = "onStopDragging";
		return slider;
	}

	static UIToggle Toggle(GameObject parent, string name, Vector2 at) {
		RectTransform rect = Rect(parent, name, at);
		UIToggle toggle = rect.gameObject.AddComponent<UIToggle>();
		toggle.leftX = -20;
		toggle.rightX = 20;
		toggle.handle = Rect(rect.gameObject, "Handle", Vector2.zero, typeof(Image));
		toggle.handle.sizeDelta = new Vector2(20, 20);
		toggle.sliderFull = rect.gameObject.Child("Fill", typeof(Image)).GetComponent<Image>();
		rect.gameObject.AddComponent<Button>().onClick.AddListener(toggle.onClick);
		return toggle;
	}

	/// <summary>
	/// The profiles panel: the six slots made from the template (a name field, the active mark
	/// and a delete button), the delete confirmation and the close button.
	/// </summary>
	static GameObject ProfilesPanel(GameObject canvas) {
		GameObject go = canvas.Child("ProfilesPanel");
		UIProfiles profiles = go.AddComponent<UIProfiles>();
		profiles.deleteConfirmationDialog = go.Child("DeleteConfirmation");
		profiles.deleteConfirmationDialog.Button("DeleteYes", profiles.onDeleteYes);
		profiles.deleteConfirmationDialog.Button("DeleteNo", profiles.onDeleteNo);
		profiles.deleteConfirmationDialog.SetActive(false);
		profiles.profileSlots = go.Child("ProfileSlots", typeof(Image), typeof(GridLayoutGroup));

		GameObject template = profiles.profileSlots.Child("ProfileSlotTemplate");
		UIProfileSlot slot = template.AddComponent<UIProfileSlot>();
		slot.isHovered = template.Child("Hover", typeof(Image)).GetComponent<Image>();
		slot.inputField = template.Child("NameField", typeof(InputField)).GetComponent<InputField>();
		slot.isActive = template.Child("ActiveMark");
		slot.deleteButton = template.Child("DeleteButton", typeof(Image), typeof(Button));
		slot.profiles = profiles;
		PersistentCall.Add(slot.deleteButton.GetComponent<Button>(), "onClick", slot, "deleteSlot");
		PersistentCall.Add(slot.inputField, "onEndEdit", slot, "OnProfileNameChanged");
		template.SetActive(false);
		profiles.profileSlotTemplate = template;

		go.Button("CloseProfilesButton", profiles.onCloseProfiles);
		go.SetActive(false);
		return go;
	}

	// ------------------------------------------------------------------ what the screen shows

	/// <summary>
	/// What the map shows, as the renderer's stand-in: the location, each node drawn (its number,
	/// lock and gems), how far the road is open, the node panel up and the panels over the map.
	/// </summary>
	public static string Status() {
		MapScreen screen = MapScreen.Instance;
		if (screen == null) return "";
		var lines = new System.Collections.Generic.List<string>();
		int index = screen.getLocationIndex(MapScreen.currentLocation);
		if (index >= 0) {
			MapNode[] nodes = screen.mapLocations[index].mapNodes;
			string drawn = string.Join("  ", nodes.Select((n, i) => NodeText(n, i)).Where(t => t != null));
			float road = screen.road.GetComponent<Renderer>().material.GetFloat("_UnlockedLength");
			int roadTo = screen.road.controlPointU.Count(u => u <= road + 0.001f);
			lines.Add("[map] " + Profiles.getCurrentProfileName() + " in " + MapScreen.currentLocation + ": " + (drawn == "" ? "no nodes yet" : drawn) + (roadTo > 1 ? "  road open to node " + roadTo : ""));
			foreach (MapNode n in nodes) {
				MapNodeBase b = n.getNodeBase();
				GameObject shown = b == null ? null : new[] { "NormalPanel", "GameSummaryPanel", "NeverPlayedPanel" }
					.Select(p => b.gameObject.FindChildByName(p) ?? n.gameObject.FindChildByName(p))
					.FirstOrDefault(p => p != null && p.activeInHierarchy && p.transform.localScale.x > 0.5f);
				if (shown != null) lines.Add("[panel] " + n.name + " " + shown.name + ": " + Texts(shown));
			}
		}
		var overlays = new[] { "EnterYourNamePanel", "WelcomePanel", "StoreTutorialPanel", "EndOfGamePanel", "NewLocationPanel", "CardTutorialPanel", "WantToExitPanel", "SettingsPanel", "ProfilesPanel" };
		foreach (string name in overlays) {
			GameObject go = GameObject.Find(name);
			if (go != null) lines.Add("[shown] " + name + ": " + Texts(go));
		}
		if (MapScreenCameraController.currentTarget == MapScreenCameraController.CameraTargets.LocationSelection) {
			lines.Add("[locations] " + string.Join("  ", screen.locationLocks.Select(l => l.locationName + (l.lockObject.activeSelf ? ": locked" : l.checkmarkObject.activeSelf ? ": finished" : ": open"))));
		}
		UISettingsPanel settings = screen.settingsPanel.GetComponent<UISettingsPanel>();
		if (screen.settingsPanel.activeInHierarchy) {
			string OnOff(GameObject button) => button.FindChildByName("ON").activeSelf ? "on" : "off";
			string Fill(MonoBehaviour control) => control.gameObject.FindChildByName("Fill").GetComponent<Image>().fillAmount.ToString("0.00");
			Dropdown resolution = settings.resolutionPicker.dropdown;
			lines.Add("[settings] music " + OnOff(settings.musicButton) + " " + Fill(settings.sliderMusic) + "  sound " + OnOff(settings.soundButton) + " " + Fill(settings.sliderSound)
				+ "  performance " + Fill(settings.performanceToggle) + "  fullscreen " + Fill(settings.windowModeToggle) + "  high-res " + Fill(settings.resolutionToggle)
				+ "  resolution " + (resolution.options.Count > resolution.value ? resolution.options[resolution.value].text : "") + "  screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " window"));
		}
		if (screen.cardCarousel.isCurrentlyActive) {
			lines.Add("[cards] " + string.Join("  ", screen.cardCarousel.gameObject.FindChildrenByNameStart("card").Select(c =>
				c.FindChildByName("CardTitle").GetComponent<Text>().text + (c.FindChildByName("NewItem").activeSelf ? " (new)" : "") + (c.transform.localPosition.z < -100 ? " <front>" : ""))));
		}
		return string.Join("\n", lines);
	}

	static string NodeText(MapNode node, int i) {
		MapNodeBase b = node.getNodeBase();
		if (!node.gameObject.activeInHierarchy || b == null) return null;
		if (b.lockMode.activeSelf) return (i + 1) + ":locked";
		if (!b.levelNumberText.gameObject.activeSelf) return (i + 1) + ":held";
		int gems = new[] { b.gem1, b.gem2, b.gem3 }.Count(g => g.activeSelf);
		return (i + 1) + ":" + new string('*', gems) + new string('.', 3 - gems);
	}

	static string Texts(GameObject go) => string.Join(" | ", go.GetComponentsInChildren<Text>().Select(t => t.text)
		.Concat(go.GetComponentsInChildren<InputField>().Select(f => "[" + f.text + "]")).Where(t => t != ""));

	/// <summary>A UI object with a RectTransform at a screen point (in a screen-space canvas, world positions are pixels).</summary>
	static RectTransform Rect(GameObject parent, string name, Vector2 at, params Type[] components) {
		var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		go.transform.SetParent(parent.transform, false);
		go.transform.position = at;
		return (RectTransform)go.transform;
	}
}

/// <summary>
/// A persistent listener as the scene file keeps it: an event of a component (a Button's onClick,
/// an InputField's onEndEdit) calls a method of a target by name. Its fields are copied with the
/// object by Instantiate, so each copy wires its own parts when it wakes.
/// </summary>
public class PersistentCall : MonoBehaviour {
	public Component source;
	public string eventName;
	public Component target;
	public string method;

	public static void Add(Component source, string eventName, Component target, string method) {
		PersistentCall call = target.gameObject.AddComponent<PersistentCall>();
		call.source = source;
		call.eventName = eventName;
		call.target = target;
		call.method = method;
	}

	void Awake() {
		object ev = source.GetType().GetField(eventName).GetValue(source);
		MethodInfo m = target.GetType().GetMethod(method);
		if (ev is UnityEvent plain) plain.AddListener(() => m.Invoke(target, null));
		else if (ev is UnityEvent<string> text) text.AddListener(s => m.Invoke(target, new object[] { s }));
	}
}

/// <summary>
/// The scene's pointer trigger on a UI element: pressing it calls one method of the target and
/// releasing it another, as the element's event trigger entries name them.
/// </summary>
public class PointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public Component target;
	public string down;
	public string up;

	public void OnPointerDown(PointerEventData e) => target.GetType().GetMethod(down).Invoke(target, null);
	public void OnPointerUp(PointerEventData e) => target.GetType().GetMethod(up).Invoke(target, null);
}

// The store on the map: the shop and map toggles, the store panel (UIStore with its carousel of item
// groups, the details texts, the tier token container with its plus and minus buttons, the wallet,
// the tutorial question and the store's debug buttons) and, on the ground left of the map where the
// store camera looks, the demo board (UIFakeBoard with a fake power per power type, and the
// StoreBoardAnimation's 8x8 tiles and the layouts it plays for the items).
//
// The store's UI sits in a screen-space canvas, where positions are screen pixels; the panel slides
// in from the right when the store opens.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class StorePanel {
	/// <summary>Where the store camera looks (MapScene's store target): the demo board's centre.</summary>
	static readonly Vector3 BoardCentre = new Vector3(-450, 0, 0);
	const float Cell = 20f;

	static readonly PowerType[] Powers = {
		PowerType.Hammer, PowerType.Frenzy, PowerType.Rotate2, PowerType.Rotate3, PowerType.Rotate4,
		PowerType.SlideRow, PowerType.SlideColumn, PowerType.SlidePuzzle,
	};

	public static void Build(GameObject mapRoot) {
		MapScreen screen = mapRoot.GetComponent<MapScreen>();
		// The store's names and descriptions are localisation keys.
		Obj("StoreLocalization").AddComponent<Localization>().localesJSON = Resources.Load<TextAsset>("locales");
		StoreItemEditor storeItems = Settings<StoreItemEditor>("StoreItems");

		DemoBoard(screen.gamePlayProperties);

		GameObject canvas = Obj("StoreCanvas", null, typeof(Canvas));
		GameObject alpha = canvas.Child("alphaContainer 1", typeof(Image));
		alpha.SetActive(false);
		GameObject slider = canvas.Child("StoreUI");
		UISlideablePanel slide = slider.AddComponent<UISlideablePanel>();
		slide.positionAtZero = UISlideablePanel.Position.Right;
		slide.positionAtOne = UISlideablePanel.Position.Center;

		// The helper wakes and starts before the store, which hands it the items unlocked meanwhile.
		GameObject panel = Rect(slider, "StorePanel", new Vector2(300, 400)).gameObject;
		NewStoreItemsHelper helper = panel.AddComponent<NewStoreItemsHelper>();
		UIStore store = panel.AddComponent<UIStore>();
		helper.store = store;
		store.storeItems = storeItems;
		store.storeItemPrefab = ItemTemplate(panel);
		store.itemContainer = panel.Child("ItemContainer");
		store.btnUp = panel.Button("btnUp", store.previousItem).gameObject;
		store.btnDown = panel.Button("btnDown", store.nextItem).gameObject;
		store.textShortName = panel.Label("ShortName");
		store.textFieldLongDescription = panel.Label("LongDescription");
		GameObject wallet = panel.Child("Wallet");
		store.walletIcon = wallet.Child("WalletIcon", typeof(Image));
		store.textWalletLostGems = wallet.Label("WalletAmount");
		store.tokenContainer = TokenContainer(panel, store);
		store.plusActive = Resources.Load<Sprite>("UI/store/plusActive");
		store.plusInactive = Resources.Load<Sprite>("UI/store/plusInactive");
		store.minusActive = Resources.Load<Sprite>("UI/store/minusActive");
		store.minusInactive = Resources.Load<Sprite>("UI/store/minusInactive");
		store.wantToPlayTutorialQuestion = TutorialQuestion(screen.wantToPlayTutorial, store, alpha);
		DebugButtons(panel, store);

		// The store button on the map (with its new-items mark) and the map button in the store.
		GameObject hud = screen.hudObject;
		UIShopToggle shop = Toggle(hud, "btnShopToggle", screen, slide);
		shop.GetComponent<Button>().onClick.AddListener(shop.onStoreToggle);
		helper.iconOnStoreButton = shop.gameObject.Child("NewItemsMark", typeof(Image));
		UIShopToggle map = Toggle(panel, "btnMapToggle", screen, slide);
		map.GetComponent<Button>().onClick.AddListener(() => map.onMapToggle());
		screen.shopToggleButton = shop;
		screen.mapToggleButton = map;
	}

	static RectTransform Rect(GameObject parent, string name, Vector2 at, params Type[] components) {
		var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		go.transform.SetParent(parent.transform, false);
		go.transform.position = at;
		return (RectTransform)go.transform;
	}

	static UIShopToggle Toggle(GameObject parent, string name, MapScreen screen, UISlideablePanel panel) {
		GameObject go = parent.Child(name, typeof(Image), typeof(Button));
		UIShopToggle toggle = go.AddComponent<UIShopToggle>();
		toggle.panels = new[] { panel };
		toggle.mapScreen = screen;
		return toggle;
	}

	/// <summary>One carousel entry, copied per group: its icon, lock and new-item mark.</summary>
	static GameObject ItemTemplate(GameObject panel) {
		GameObject go = panel.Child("StoreItem", typeof(CanvasGroup));
		go.Child("Icon", typeof(Image));
		go.Child("LockIcon", typeof(Image));
		go.Child("NewItem", typeof(Image));
		go.SetActive(false);
		return go;
	}

	/// <summary>The tier bar: its ring, cutter, liquid, cost and lock, and the buy and sell buttons.</summary>
	static UIStoreTokenContainer TokenContainer(GameObject panel, UIStore store) {
		GameObject go = panel.Child("TokenContainer");
		UIStoreTokenContainer tokens = go.AddComponent<UIStoreTokenContainer>();
		go.Child("TiersRing", typeof(Image));
		tokens.cutterSprite = go.Child("Cutter", typeof(Image)).GetComponent<Image>();
		tokens.liquid = go.Child("Liquid", typeof(Image)).GetComponent<Image>();
		tokens.costText = go.Label("CostText");
		tokens.infoTextOnRibbon = go.Label("RibbonText");
		tokens.costsLocked = go.Child("CostsLocked", typeof(Image)).GetComponent<Image>();
		foreach (string cutter in new[] { "cutter3", "cutter4", "cutter5", "cutter6" }) Set(tokens, cutter, Resources.Load<Sprite>("UI/store/" + cutter));
		tokens.lockSprite = Resources.Load<Sprite>("UI/store/lock");
		tokens.fullyBoughtSprite = Resources.Load<Sprite>("UI/store/fullyBought");
		go.Button("PlusButton", store.addTokens);
		go.Button("MinusButton", store.subtractTokens);
		return tokens;
	}

	/// <summary>The question after a power is bought: play its tutorial now, or not.</summary>
	static GameObject TutorialQuestion(GameObject question, UIStore store, GameObject alpha) {
		question.Label("TutorialQuestionText", "Do you want to try the new power in a tutorial?");
		question.Button("TutorialYesButton", store.playTutorial);
		Button no = question.Button("TutorialNoButton", store.hidePanel);
		no.onClick.AddListener(() => alpha.SetActive(false));
		return question;
	}

	/// <summary>The store's debug buttons.</summary>
	static void DebugButtons(GameObject panel, UIStore store) {
		GameObject go = panel.Child("StoreDeveloperTools");
		go.Button("DebugUnlockAll", store.debugUnlockAll);
		go.Button("DebugLockAll", store.debugLockAll);
		go.Button("DebugUnlockCurrent", store.debugUnlockCurrent);
		go.Button("DebugGive5Gems", () => store.debugGiveXGems(5));
	}

	// ------------------------------------------------------------------ demo board

	/// <summary>
	/// The demo board: 64 tiles (child k is board row k % 8, column k / 8, as the board animation
	/// and the fake powers count them), a fake power per power type beside it, the selector the
	/// tools show, and the layouts the board plays.
	/// </summary>
	static UIFakeBoard DemoBoard(GamePlayProperties props) {
		GameObject root = Obj("StoreBoard");
		root.transform.position = BoardCentre;
		GameObject tiles = root.Child("Tiles");
		tiles.AddComponent<UIFakeTile>();
		for (int k = 0; k < 64; k++) {
			int row = k % 8, col = k / 8;
			GameObject tile = tiles.Child("Tile (" + row + "," + col + ")", typeof(MeshRenderer));
			tile.transform.localPosition = new Vector3((col - 3.5f) * Cell, 0, (3.5f - row) * Cell);
			tile.AddComponent<BoxCollider>().size = new Vector3(Cell, 2, Cell);
			tile.AddComponent<UITile>();
			foreach (string part in new[] { "Lock1", "Lock2", "Lock3", "Blocker", "KeyedLock" }) tile.Child(part, typeof(MeshRenderer)).SetActive(false);
			tile.Child("Tile_Anim", typeof(Animator));
		}

		UIBoardSelector selector = UnityEngine.Object.Instantiate((UIBoardSelector)Resources.Load("Prefabs/Board/BoardSelector", typeof(UIBoardSelector)));
		selector.name = "StoreBoardSelector";
		selector.transform.SetParent(root.transform, false);
		selector.rootPosition = tiles.transform;
		// The rotate tool turns the selector's second child about the centre of that child's parts.
		selector.transform.GetChild(1).gameObject.Child("Part");

		Material ghost = Resources.Load<Material>("Materials/StoreGhost");
		StoreBoardAnimation animation = root.AddComponent<StoreBoardAnimation>();
		animation.tilesParent = tiles;
		animation.gemMappings = Settings<PrefabMapping>("GemPrefabMapping");
		animation.ghostMaterial = ghost;
		animation.emptyParticleEffect = Obj("StoreEmptyEffect");

		UIFakeBoard board = root.AddComponent<UIFakeBoard>();
		board.gamePlayProperties = props;
		board.ghostMaterial = ghost;
		board.ghostSelector = selector;
		board.storeBoardAnimations = animation;
		GameObject powers = root.Child("Powers");
		var fakes = new List<MainGameScreen.PowerUpObjects>();
		var selected = new List<MainGameScreen.PowerUpObjects>();
		for (int i = 0; i < Powers.Length; i++) {
			UIFakePowerUsage fake = FakePower(powers, Powers[i], tiles, selector);
			fake.transform.localPosition = new Vector3(120, 0, 80 - i * 25);
			fakes.Add(new MainGameScreen.PowerUpObjects { power = Powers[i], obj = fake.gameObject });
			GameObject glow = fake.transform.parent.gameObject.Child("Selected" + Powers[i], typeof(ParticleSystem));
			glow.transform.localPosition = fake.transform.localPosition;
			glow.SetActive(false);
			selected.Add(new MainGameScreen.PowerUpObjects { power = Powers[i], obj = glow });
		}
		board.powerups = fakes.ToArray();
		board.selectedItemEffects = selected.ToArray();

		animation.storeAnimationSetups = Layouts(board);
		return board;
	}

	/// <summary>A power's model beside the demo board with the parts its demo moves.</summary>
	static UIFakePowerUsage FakePower(GameObject parent, PowerType power, GameObject tiles, UIBoardSelector selector) {
		GameObject go = parent.Child("Store" + power);
		go.Child("Mesh", typeof(MeshRenderer));
		UIFakePowerUsage fake = go.AddComponent<UIFakePowerUsage>();
		fake.powerType = power;
		fake.tiles = tiles;
		fake.boardSelector = selector;
		switch (power) {
			case PowerType.Hammer:
				go.Child("Hammer", typeof(Animator));
				go.Child("HammerMoveable");
				go.Child("polySurface492", typeof(MeshRenderer));
				go.Child("CFXM2_HammerGlassHit", typeof(ParticleSystem)).SetActive(false);
				go.Child("CFXM3_HammerActiveAura_Store", typeof(ParticleSystem)).SetActive(false);
				go.Child("CFXM3_HammerActiveAura_Store_Ghost", typeof(ParticleSystem)).SetActive(false);
				break;
			case PowerType.Frenzy:
				go.Child("DiamondDust_Store", typeof(ParticleSystem)).GetComponent<ParticleSystem>().enableEmission = false;
				break;
			case PowerType.Rotate2: case PowerType.Rotate3: case PowerType.Rotate4:
				go.Child("InnerGearMesh", typeof(MeshRenderer));
				go.Child("pCube13", typeof(Animator));
				go.Child("pCube14", typeof(Animator));
				break;
			case PowerType.SlideColumn:
				go.Child("horizontal anim", typeof(Animator));
				break;
			case PowerType.SlideRow:
				go.Child("updown anim", typeof(Animator));
				break;
			case PowerType.SlidePuzzle:
				go.Child("Switch", typeof(Animator));
				break;
		}
		return fake;
	}

	// A layout is the board's rows, top first, each eight comma-separated codes (StoreAnimationInfos).
	// The background never lines up three; the demo's gems are 1s, which the board does not ghost.
	const string Even = "2,3,2,3,2,3,2,3", Odd = "4,5,4,5,4,5,4,5";

	static string Board(params (int row, string line)[] changed) => string.Join(",\n", Enumerable.Range(0, 8)
		.Select(r => changed.FirstOrDefault(c => c.row == r).line ?? (r % 2 == 0 ? Even : Odd)));

	static StoreAnimationInfos Layout(string gems, params string[] ids) => new StoreAnimationInfos { applicableToStoreItemIds = ids, gems = gems };

	/// <summary>
	/// The layouts the demo plays: a line of four, of five, an L, a T and an X of 1s for the special
	/// gems (the match-4 bomb upgrade shows the wider blast), and each power's tool over a plain board.
	/// </summary>
	static StoreAnimationInfos[] Layouts(UIFakeBoard board) {
		var layouts = new List<StoreAnimationInfos> {
			Layout(Board((3, "4,5,1,1,1,1,4,5")), "@game.store.m4.name@", "@game.store.m4bombUpgrade1.name@"),
			Layout(Board((3, "4,1,1,1,1,1,4,5")), "@game.store.m5.name@"),
			Layout(Board((3, "4,5,1,1,1,5,4,5"), (4, "2,3,1,3,2,3,2,3"), (5, "4,5,1,5,4,5,4,5")), "@game.store.specialgemL.name@"),
			Layout(Board((3, "4,5,1,1,1,5,4,5"), (4, "2,3,2,1,2,3,2,3"), (5, "4,5,4,1,4,5,4,5")), "@game.store.specialgemT.name@"),
			Layout(Board((2, "2,3,2,1,2,3,2,3"), (3, "4,5,4,1,4,5,4,5"), (4, "2,1,1,3,1,1,2,3"), (5, "4,5,4,1,4,5,4,5"), (6, "2,3,2,1,2,3,2,3")), "@game.store.specialgemX.name@"),
		};
		var tools = new (PowerType power, string id)[] {
			(PowerType.Rotate2, "@game.store.rotate.name@"), (PowerType.Rotate3, "@game.store.rotate3.name@"), (PowerType.Rotate4, "@game.store.rotate4.name@"),
			(PowerType.SlideRow, "@game.store.slideRow.name@"), (PowerType.SlideColumn, "@game.store.slideColumn.name@"),
			(PowerType.SlidePuzzle, "@game.store.slidePuzzle.name@"), (PowerType.Frenzy, "@game.store.frenzy.name@"), (PowerType.Hammer, "@game.store.hammer.name@"),
		};
		foreach (var tool in tools) {
			StoreAnimationInfos info = Layout(Board(), tool.id);
			info.assignedToolAnimation = board.powerups.First(p => p.power == tool.power).obj.GetComponent<UIFakePowerUsage>();
			layouts.Add(info);
		}
		return layouts.ToArray();
	}

	// ------------------------------------------------------------------ what the store shows

	/// <summary>
	/// What the store shows, as the renderer's stand-in: while the map shows, the new-item mark
	/// flying to the store and the mark on the store button; in the store, the group in front with its texts, tier bar and buttons, the wallet, the
	/// carousel (locks and new marks), the tutorial question and the demo board's gems.
	/// </summary>
	public static string Status() {
		MapScreen screen = MapScreen.Instance;
		GameObject panel = GameObject.Find("StorePanel");
		if (screen == null || panel == null) return "";
		var lines = new List<string>();
		GameObject mark = GameObject.Find("btnShopToggle")?.FindChildByName("NewItemsMark");
		if (!screen.isShop) {
			GameObject news = screen.hudObject.FindChildByName("NewStoreItemUnlockedText");
			if (news != null && news.activeInHierarchy && news.GetComponent<Image>().color.a > 0.5f) lines.Add("[store news] a new-item mark flies to the store");
			if (mark != null && mark.activeSelf) lines.Add("[store button] new items in the store");
			return string.Join("\n", lines);
		}
		UIStore store = panel.GetComponent<UIStore>();
		GameObject container = store.itemContainer;
		int shown = Mathf.Clamp(Mathf.RoundToInt(-container.transform.localPosition.y / 400f), 0, Math.Max(0, container.transform.childCount - 1));
		UIStoreTokenContainer tokens = store.tokenContainer;
		string Sprite(string button) => tokens.gameObject.FindChildByName(button).GetComponent<Image>().sprite?.name.EndsWith("Active") == true ? "on" : "off";
		int tiers = new[] { tokens.cutter3, tokens.cutter4, tokens.cutter5, tokens.cutter6 }.ToList().IndexOf(tokens.cutterSprite.sprite) + 3;
		lines.Add("[store] " + (shown + 1) + "/" + container.transform.childCount + " " + store.textShortName.text
			+ (store.textFieldLongDescription.text != "" ? " | " + store.textFieldLongDescription.text : "")
			+ " | " + tokens.infoTextOnRibbon.text + " " + (tokens.costsLocked.gameObject.activeSelf ? "(" + tokens.costsLocked.sprite?.name + ")" : tokens.costText.text)
			+ " | tiers " + (tiers >= 3 ? tiers.ToString() : "?") + ", filled " + tokens.liquid.fillAmount.ToString("0.00")
			+ " | buy " + Sprite("PlusButton") + ", sell " + Sprite("MinusButton") + " | wallet " + store.textWalletLostGems.text);
		StoreItem[] groups = GameController.store.getOnlyTopLevelStoreItems();
		lines.Add("[store items] " + string.Join("  ", Enumerable.Range(0, container.transform.childCount).Select(i => {
			GameObject item = container.transform.GetChild(i).gameObject;
			return (i == shown ? ">" : "") + (i + 1) + ":" + ShortId(groups[i].name)
				+ (item.FindChildByName("LockIcon").activeSelf ? " locked" : "") + (item.FindChildByName("NewItem").activeSelf ? " (new)" : "");
		})));
		if (store.wantToPlayTutorialQuestion.activeInHierarchy) lines.Add("[shown] " + store.wantToPlayTutorialQuestion.name + ": " + store.wantToPlayTutorialQuestion.GetComponentInChildren<Text>().text);
		string board = BoardText();
		if (board != null) lines.Add(board);
		return string.Join("\n", lines);
	}

	static string ShortId(string name) => name.Replace("@game.store.", "").Replace(".name@", "");

	/// <summary>The demo board's gems as the store camera shows them, or null while it is empty.</summary>
	static string BoardText() {
		GameObject tiles = GameObject.Find("StoreBoard")?.FindChildByName("Tiles");
		if (tiles == null) return null;
		string[,] cells = new string[8, 8];
		bool any = false;
		for (int k = 0; k < tiles.transform.childCount && k < 64; k++) {
			UIGem gem = tiles.transform.GetChild(k).GetComponentsInChildren<UIGem>().FirstOrDefault(g => g.GetComponentsInChildren<MeshRenderer>().Any(r => r.enabled));
			cells[k % 8, k / 8] = gem == null ? "." : GemCode(gem.type);
			any |= gem != null;
		}
		if (!any) return null;
		return "[store board]\n" + string.Join("\n", Enumerable.Range(0, 8).Select(r => "  " + string.Join(" ", Enumerable.Range(0, 8).Select(c => cells[r, c]))));
	}

	static string GemCode(GemType type) {
		if (type.asString()?.StartsWith("gem") == true) return type.asString().Substring(3);
		if (type.isMatch4Gem()) return "B";
		switch (type) {
			case GemType.PowerGemMatch5: return "P";
			case GemType.PowerGemMatchL: return "L";
			case GemType.PowerGemMatchT: return "T";
			case GemType.PowerGemMatchX: return "X";
			default: return "?";
		}
	}
}

using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The store on the map, used the way the host does: the shop toggle or a pan past the store's
/// edge, the store's buttons (tokens given by its debug button, or won), a won level, the next
/// game and the tutorial the store offers.
/// </summary>
public class StoreTests : GameTest {
	static UIStore Store => GameObject.Find("StorePanel").GetComponent<UIStore>();
	static StoreItem Item(string id) => GameController.store.getStoreItem("@game.store." + id + ".name@");
	static int Wallet => GameController.player.wallet;
	static bool MapIsUp => Application.loadedLevelName == "MapScreen" && MapScreen.Instance != null;
	static bool Playing => Application.loadedLevelName == "MainGame" && MainGameScreen.gameState == MainGameScreen.UIGameState.Playing;

	/// <summary>The carousel entry in front (counted from 1), as the container's place shows it.</summary>
	static int Shown => Mathf.RoundToInt(-Store.itemContainer.transform.localPosition.y / 400) + 1;
	static bool Marked(int entry, string mark) => Store.itemContainer.transform.GetChild(entry - 1).gameObject.FindChildByName(mark).activeSelf;
	static bool StoreButtonMarked => GameObject.Find("btnShopToggle").FindChildByName("NewItemsMark").activeSelf;

	/// <summary>The map as a new player first sees it: the name typed, the nodes dropped.</summary>
	void OpenMap() {
		EngineLoop.LoadScene("MapScreen");
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900));
		EngineLoop.RunSeconds(2);
		if (GameObject.Find("EnterYourNamePanel") != null) {
			Do("type NameInput Alice");
			Do("click ConfirmName");
		}
		EngineLoop.RunSeconds(6);
	}

	void OpenStore() {
		Do("click btnShopToggle");
		EngineLoop.RunSeconds(1);
		Assert.True(MapScreen.Instance.isShop);
	}

	static void Do(params string[] lines) {
		foreach (string line in lines) GameTest.Do(line);
	}

	/// <summary>The store's debug button gives tokens five at a time.</summary>
	static void GiveTokens(int fives) {
		for (int i = 0; i < fives; i++) Do("click DebugGive5Gems");
	}

	/// <summary>Goes down the carousel to the entry (counted from 1) and buys that many of its next tiers.</summary>
	static void Buy(int entry, int tiers) {
		while (Shown != entry) Do("click btnDown");
		for (int i = 0; i < tiers; i++) Do("click PlusButton");
	}

	void WaitForMap() {
		EngineLoop.RunUntil(() => !MapIsUp, 900);
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900), string.Join("\n", log));
		EngineLoop.RunSeconds(6);
	}

	/// <summary>Leaves the running game from its pause menu.</summary>
	void QuitToMap() {
		Do("click PauseButton", "click QuitButton");
		WaitForMap();
	}

	[Fact]
	public void ThePanPastTheMapsEdgeOpensTheStoreWhereGroupsAreBrowsedByButtonKeyAndDrag() {
		OpenMap();
		Do("drag 200 400 500 400");
		Assert.True(MapScreen.Instance.isShop);
		EngineLoop.RunSeconds(1);
		UIStoreTokenContainer tokens = Store.tokenContainer;
		Assert.Equal((1, "Rotate", "Next level costs"), (Shown, Store.textShortName.text, tokens.infoTextOnRibbon.text));
		// Rotate opens after three played levels: locked, six tiers, nothing to buy or sell.
		Assert.True(Marked(1, "LockIcon"));
		Assert.True(tokens.costsLocked.gameObject.activeSelf);
		Assert.Same(tokens.cutter6, tokens.cutterSprite.sprite);
		Assert.Same(Store.plusInactive, tokens.gameObject.FindChildByName("PlusButton").GetComponent<UnityEngine.UI.Image>().sprite);
		Assert.Equal("0", Store.textWalletLostGems.text);

		Do("click btnDown");
		Assert.Equal((2, "Match 4 gem"), (Shown, Store.textShortName.text));
		Assert.Same(tokens.cutter4, tokens.cutterSprite.sprite);
		Do("key UpArrow");
		Assert.Equal(1, Shown);
		Do("key UpArrow");
		Assert.Equal(11, Shown);
		Do("dragobj StorePanel 300 500");
		Assert.Equal(10, Shown);
		Do("click btnDown", "click btnDown");
		Assert.Equal((1, "Rotate"), (Shown, Store.textShortName.text));

		Do("click btnMapToggle");
		Assert.False(MapScreen.Instance.isShop);
		AssertNoErrors();
	}

	[Fact]
	public void AnUnlockedItemIsBoughtWithEnoughTokensKeptPerProfileAndSoldBack() {
		OpenMap();
		OpenStore();
		Do("click btnDown");
		// Locked (it opens after one level), then without tokens: refused both times.
		Do("click PlusButton");
		Do("click DebugUnlockCurrent", "click PlusButton");
		Assert.False(Item("m4").isBought);
		Assert.Equal(0, Wallet);

		GiveTokens(1);
		Do("click PlusButton");
		Assert.True(Item("m4").isBought);
		Assert.Equal(4, Wallet);
		Assert.False(SpecialGemUnlockingSystem.isLocked(GemType.PowerGemMatch4Type3));
		EngineLoop.RunSeconds(4);
		Assert.Equal(("Match 4 bomb", "4"), (Store.textShortName.text, Store.textWalletLostGems.text));

		// The program started again.
		Restart();
		OpenMap();
		Assert.True(Item("m4").isBought);
		Assert.Equal(4, Wallet);
		// Another profile has its own store and wallet.
		Do("click SettingsButton", "click ProfilesButton", "click slot1", "type slot1 Bob", "click CloseProfilesButton");
		WaitForMap();
		Assert.False(Item("m4").isBought);
		Assert.Equal(0, Wallet);
		Do("click SettingsButton", "click ProfilesButton", "click slot0", "click CloseProfilesButton");
		WaitForMap();
		OpenStore();
		Assert.True(Item("m4").isBought);
		Assert.Equal(4, Wallet);
		Do("click btnDown", "click MinusButton");
		Assert.False(Item("m4").isBought);
		Assert.Equal(5, Wallet);
		Assert.True(SpecialGemUnlockingSystem.isLocked(GemType.PowerGemMatch4Type3));
		// Nothing bought is left to sell.
		Do("click MinusButton");
		Assert.Equal(5, Wallet);
		AssertNoErrors();
	}

	[Fact]
	public void AWonLevelUnlocksItemsThatAreMarkedNewUntilTheirGroupIsVisited() {
		OpenMap();
		Do("tapobj Node1", "tapobj PlayButton");
		Assert.True(EngineLoop.RunUntil(() => Playing, 900));
		EngineLoop.RunSeconds(5);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(4);
		Do("touch 500 400", "touch 500 400");
		WaitForMap();

		// One played level opens the rotate power and the match-4 gem; the bomb upgrade waits for two.
		Assert.Equal(new[] { Item("rotate"), Item("m4") }, UIStore.newUnlockedItems);
		Assert.False(Item("m4").isLocked);
		Assert.True(Item("m4bombUpgrade1").isLocked);
		Assert.NotNull(GameObject.Find("StoreTutorialPanel"));
		Assert.True(StoreButtonMarked);
		Do("touch 500 400");

		OpenStore();
		EngineLoop.RunSeconds(1);
		Assert.Equal((1, "Rotate"), (Shown, Store.textShortName.text));
		Assert.True(Marked(1, "NewItem"));
		Assert.True(Marked(2, "NewItem"));
		Assert.False(Marked(2, "LockIcon"));
		EngineLoop.RunSeconds(4);
		Assert.False(Marked(1, "NewItem"));
		Assert.True(StoreButtonMarked);
		Do("click btnDown");
		EngineLoop.RunSeconds(4);
		Assert.False(Marked(2, "NewItem"));
		Assert.False(StoreButtonMarked);
		Assert.Empty(NewStoreItemsHelper.Instance.getUnvisitedStoreItems());

		// A second win opens two more; now the level's summary sends a new-item mark to the store.
		Do("click btnMapToggle");
		Play(NileDeltaBoard, new[] { "........", "........", "........", "..ooo...", "........", "........", "........", "........" }, new { gameMode = "normal", amountOfGemTypes = 4 }, "Nile Delta", 2);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(4);
		Do("touch 500 400", "touch 500 400");
		EngineLoop.RunUntil(() => !MapIsUp, 900);
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900));
		GameObject flown = MapScreen.Instance.hudObject.FindChildByName("NewStoreItemUnlockedText");
		Assert.True(EngineLoop.RunUntil(() => flown.activeSelf && flown.GetComponent<UnityEngine.UI.Image>().color.a == 1, 300));
		EngineLoop.RunSeconds(5);
		Assert.False(flown.activeSelf);
		Assert.Equal(Vector3.zero, flown.transform.localScale);
		Assert.True((flown.transform.position - GameObject.Find("StoreIcon").transform.position).magnitude < 0.01f);
		Assert.Equal(new[] { Item("m4bombUpgrade1"), Item("m5") }, UIStore.newUnlockedItems);
		Assert.True(StoreButtonMarked);
		AssertNoErrors();
	}

	/// <summary>Nile Delta's first board: the 4 at (4,3) moved up lines up three in row 3.</summary>
	static readonly string[] NileDeltaBoard = { "13131313", "24242424", "31313131", "42424242", "13141313", "24242424", "31313131", "42424242" };

	[Fact]
	public void ABoughtPowerJoinsTheNextGameAndLeavesItWhenSold() {
		OpenMap();
		OpenStore();
		GiveTokens(1);
		Do("click DebugUnlockCurrent", "click PlusButton", "click TutorialNoButton");
		Assert.False(PowerManager.isLocked(PowerType.Rotate2));
		Play("Nile Delta", 1);
		Assert.Equal(new[] { PowerType.Rotate2 }, Game.currentBoard.getPowers().Keys);

		QuitToMap();
		OpenStore();
		Do("click MinusButton");
		Assert.Equal(5, Wallet);
		Play("Nile Delta", 1);
		Assert.Empty(Game.currentBoard.getPowers());
		AssertNoErrors();
	}

	[Fact]
	public void TheDemoBoardPlaysTheGroupInFrontAndABoughtPowerOffersItsTutorial() {
		OpenMap();
		OpenStore();
		Do("click btnDown");
		// The match-4 layout: a line of four, the gem it leaves, the blast.
		Assert.True(EngineLoop.RunUntil(() => StorePanel.Status().Contains("4 5 1 1 1 1 4 5"), 300));
		Assert.True(EngineLoop.RunUntil(() => StorePanel.Status().Contains("4 5 B "), 300));
		Assert.True(EngineLoop.RunUntil(() => !StorePanel.Status().Contains(" B "), 300));

		Do("click btnUp");
		GiveTokens(1);
		Do("click DebugUnlockCurrent", "click PlusButton");
		EngineLoop.RunSeconds(2);
		Assert.True(Store.wantToPlayTutorialQuestion.activeInHierarchy);
		Do("click TutorialYesButton");
		Assert.True(EngineLoop.RunUntil(() => Playing, 900));
		Assert.Equal(("Tutorials", 0), (MainGameScreen.currentLevel.location, MainGameScreen.currentLevel.number));
		Assert.Equal(new[] { PowerType.Rotate2 }, Game.currentBoard.getPowers().Keys);

		// Leaving the tutorial goes back to the store.
		QuitToMap();
		Assert.True(MapScreen.Instance.isShop);
		AssertNoErrors();
	}

	// ------------------------------------------------------------------ upgrades in play

	/// <summary>
	/// Row 6's 1 moved left makes four 1s in column 2; its match-4 gem lands at the bottom, and the
	/// 1 at (6,4) moved down matches it with (7,3). The blast at (7,2) reaches (6,1) only
	/// diagonally and the caged tile at (7,1) beside it.
	/// </summary>
	static readonly string[] MatchFourBoard = {
		"13131313",
		"24242424",
		"31313131",
		"42424242",
		"13131313",
		"24143424",
		"31211313",
		"42113242",
	};
	static readonly string[] MatchFourTiles = { "o.......", "........", "........", "........", "........", "........", ".o......", ".E......" };

	/// <summary>Opens the board as GameTest.Play does; the test levels have no caged tile, so their empty tile stands for one.</summary>
	void PlayMatchFourBoard() {
		Common.Prefabs();
		LevelManager.setGamePlayProperties(SceneKit.Settings<GamePlayProperties>("GamePlayProperties"));
		LevelManager.load();
		Level level = Level.parse(TestLevels.Json(MatchFourBoard, MatchFourTiles, new { gameMode = "normal", amountOfGemTypes = 4 }).Replace("\"tileEmpty\"", "\"tileLock1\""));
		level.location = "Nile Delta";
		level.number = 0;
		MainGameScreen.currentLevel = level;
		EngineLoop.LoadScene("MainGame");
		WaitForStart();
	}

	/// <summary>Buys the next tier of the match-4 group, plays the board and detonates the gem: the corner and the cage after.</summary>
	(TileState corner, TileState cage) BuyAndBlast() {
		QuitToMap();
		OpenStore();
		Buy(2, 1);
		PlayMatchFourBoard();
		Do("swipe 6 3 left");
		Assert.Equal(GemType.PowerGemMatch4Type1, Game.currentBoard.getGem(7, 2).type);
		Do("swipe 6 4 down");
		return (Game.currentBoard.getTile(6, 1).state, Game.currentBoard.getTile(7, 1).state);
	}

	[Fact]
	public void TheMatchFourGemDropsOnceBoughtAndItsUpgradesWidenTheBlastAndBreakLocks() {
		OpenMap();
		OpenStore();
		GiveTokens(2);
		Do("click DebugUnlockAll");
		PlayMatchFourBoard();
		Do("swipe 6 3 left");
		Assert.DoesNotContain("PowerGemMatch4", Game.currentBoard.ToString());

		Assert.Equal((TileState.Normal, TileState.Caged), BuyAndBlast());
		Assert.NotEqual(TileState.Normal, BuyAndBlast().corner);
		Assert.Equal(10 - 1 - 2, Wallet);
		Assert.NotEqual(TileState.Caged, BuyAndBlast().cage);
		AssertNoErrors();
	}

	/// <summary>A line of three 6s (slide row's colour) at the top left and of three 5s (frenzy's) in row 2, each one move away.</summary>
	static readonly string[] PowerColoursBoard = {
		"66361313",
		"24242424",
		"31315535",
		"42424242",
		"13131313",
		"24242424",
		"31313131",
		"42424242",
	};

	(int slideRow, int frenzy, float frenzyAmount) ChargeAfterOneMatchEach() {
		Play(PowerColoursBoard, new[] { "........", "........", "........", "........", "........", "........", "........", ".......o" }, new { gameMode = "normal", amountOfGemTypes = 4, fixedPowers = "sliderow,frenzy", amountChoosablePowers = 0, powerParamInitialGemsNeeded = 12 });
		Do("swipe 0 3 left", "swipe 2 7 left");
		var powers = Game.currentBoard.getPowers();
		return (powers[PowerType.SlideRow].currentGemCount, powers[PowerType.Frenzy].currentGemCount, powers[PowerType.Frenzy].finalAmount);
	}

	[Fact]
	public void PowerUpgradesBoughtInTheStoreChargeTheirPowerFasterAndFrenzyLonger() {
		OpenMap();
		Assert.Equal((3, 3, 10f), ChargeAfterOneMatchEach());

		QuitToMap();
		OpenStore();
		GiveTokens(4);
		Do("click DebugUnlockAll");
		// Slide row and its first meter upgrade; frenzy, two meter upgrades and the amount upgrade.
		Buy(3, 2);
		Buy(9, 4);
		Assert.True(Item("frenzyUpgrade3").isBought);
		Assert.Equal(4, Wallet);
		Assert.Equal((4, 7, 15f), ChargeAfterOneMatchEach());
		AssertNoErrors();
	}

	[Fact]
	public void TheCascadiaBonusesBoughtCountInTheNextGame() {
		OpenMap();
		OpenStore();
		GiveTokens(1);
		Do("click DebugUnlockAll");
		Buy(6, 2);
		Assert.Equal(0, Wallet);

		Play("Nile Delta", 1);
		Assert.Equal((true, true, false), (Game.cascadiaScoreBonusBought, Game.cascadiaTimeBonusBought, Game.cascadiaStopwatchBought));
		AssertNoErrors();
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, on the game controller and board alone, driven by events and update
/// ticks as MainGameScreen drives them; the view's part (animations finishing) answers at once.
/// </summary>
public class RulesTests : GameTest, AwaitingAnimationCompletedEventListener, FailSwapEventListener, PlayerScoredEventListener, PowerFinishedEventListener {
	readonly List<BoardPosition> animating = new List<BoardPosition>();
	public void onAwaitingAnimationCompleted(AwaitingAnimationCompletedEvent e) => animating.Add(e.gemPos);

	// No three in a row; swapping (4,3) up makes a row of 4s in row 3, columns 2 to 4.
	static readonly string[] board = {
		"13131313", "24242424", "31313131", "42424242", "13141313", "24242424", "31313131", "42424242" };

	// A tile no test touches stays to clear, so the game goes on.
	static readonly string[] oneToClear = { "........", "........", "........", "........", "........", "o.......", "........", "........" };

	GameController Start(string[] gems, string[] tiles = null, object properties = null) {
		// The sounds the rules play go through the scene's audio manager.
		EngineLoop.BuildScene(() => Common.Audio());
		EngineLoop.RunFrame();
		GamePlayProperties props = SceneKit.Settings<GamePlayProperties>("GamePlayProperties");
		LevelManager.setGamePlayProperties(props);
		LevelManager.load();
		PowerManager.setGamePlayProperties(props);
		PowerManager.load();
		Level level = Level.parse(TestLevels.Json(gems, tiles ?? oneToClear, properties ?? new { gameMode = "normal", amountOfGemTypes = 4 }));
		level.location = "Nile Delta";
		level.finalPowers = level.fixedPowers;
		MainGameScreen.currentLevel = level;
		var gc = new GameController(props);
		EventController.register<AwaitingAnimationCompletedEvent>(this);
		EventController.register<FailSwapEvent>(this);
		EventController.register<PlayerScoredEvent>(this);
		EventController.register<PowerFinishedEvent>(this);
		EventController.submitEvent(new PreGameStartEvent(level));
		EventController.submitEvent(new StartGameEvent(level));
		return gc;
	}

	/// <summary>Frames until the board is still: the view answers each awaited animation.</summary>
	void Settle(GameController gc, int ticks = 20) {
		for (int i = 0; i < ticks; i++) {
			foreach (BoardPosition p in animating.ToArray()) { animating.Remove(p); EventController.submitEvent(new AnimationCompletedEvent(p)); }
			EngineLoop.RunFrame();
			gc.update(Time.deltaTime);
		}
	}

	static string Row(Board b, int row) => string.Concat(Enumerable.Range(0, 8).Select(c => b.getGem(row, c)?.type.asInt() + 1));

	[Fact]
	public void ALevelFileIsReadWithItsModePowersTilesAndGems() {
		Level level = Level.parse(Resources.Load<TextAsset>("Levels/LagunaVeneta/level1"));
		Assert.Equal(GameModes.Normal, level.gameMode);
		Assert.Equal(new[] { PowerType.Rotate2, PowerType.SlideRow, PowerType.SlideColumn }, level.fixedPowers);
		Assert.Equal(0, level.amountChoosablePowers);
		Assert.Equal(3, level.powerParamInitialGemsNeeded);
		Assert.Equal("", level.tiles[0]);
		Assert.Equal("tileDim", level.tiles[1]);
		Assert.Equal("gem3", level.gems[0]);
		Assert.Equal("gem7", level.gems[3 + 4 * 8]);
	}

	[Fact]
	public void ALevelWithoutPropertiesFallsBackToItsDefaults() {
		Level level = Level.parse(TestLevels.Json(board, TestLevels.AllCleared, new { gameMode = "nonsense", forbiddenPowers = "hammer, nothing", amountOfGemTypes = 1 }));
		Assert.Equal(GameModes.Normal, level.gameMode);
		Assert.Equal(new[] { PowerType.Hammer }, level.forbiddenPowers);
		Assert.Equal(4, level.amountOfGemTypes);
		Assert.Equal(4, level.amountChoosablePowers);
		Assert.Equal(new[] { 300, 180, 90 }, new[] { level.star1, level.star2, level.star3 });
		Assert.Equal(1, level.maximumNumberOfKeys);
	}

	[Fact]
	public void ASwapThatMatchesClearsTheRowAndCountsAMove() {
		GameController gc = Start(board, new[] { "........", "........", "........", "..ooo...", "........", "o.......", "........", "........" });
		EventController.submitEvent(new TrySwapGemEvent(4, 3, Direction.Up));
		Settle(gc);
		Assert.Equal(1, gc.numMoves);
		Assert.Equal(1000, GameController.player.currentPoints);
		Assert.All(Enumerable.Range(2, 3), c => Assert.Equal(TileState.Damaged, gc.currentBoard.getTile(3, c).state));
		Assert.True(Enumerable.Range(0, 8).All(c => gc.currentBoard.getGem(3, c) != null));
	}

	[Fact]
	public void ASwapThatMakesNoMatchIsRefusedAndShownAsAMiss() {
		GameController gc = Start(board);
		EventController.submitEvent(new TrySwapGemEvent(0, 0, Direction.Right));
		Settle(gc);
		Assert.Equal(0, gc.numMoves);
		Assert.Equal("13131313", Row(gc.currentBoard, 0));
		Assert.Equal(2, missed.Count);
	}

	[Fact]
	public void GemsAboveAMatchFallAndTheColumnIsRefilled() {
		GameController gc = Start(board);
		string above = string.Concat(Enumerable.Range(0, 3).Select(r => Row(gc.currentBoard, r).Substring(2, 3)));
		EventController.submitEvent(new TrySwapGemEvent(4, 3, Direction.Up));
		Settle(gc);
		string fallen = string.Concat(Enumerable.Range(1, 3).Select(r => Row(gc.currentBoard, r).Substring(2, 3)));
		Assert.Equal(above, fallen);
		Assert.Equal(3, Enumerable.Range(2, 3).Count(c => gc.currentBoard.getGem(0, c) != null));
	}

	[Fact]
	public void AMatchOfFourLeavesASpecialGemOnceItIsUnlocked() {
		// Swapping (3,4) up completes 4,4,_,4 in row 2: a match of four.
		string[] four = { "13131313", "24242424", "31441431", "42424242", "13131313", "24242424", "31313131", "42424242" };
		bool Dropped(GameController g) => Enumerable.Range(0, 64).Any(i => g.currentBoard.getGem(i / 8, i % 8)?.type == GemType.PowerGemMatch4Type4);
		GameController gc = Start(four);
		EventController.submitEvent(new TrySwapGemEvent(3, 4, Direction.Up));
		Settle(gc);
		Assert.False(Dropped(gc));

		SpecialGemUnlockingSystem.unlock(GemType.PowerGemMatch4Type4);
		gc = Start(four);
		EventController.submitEvent(new TrySwapGemEvent(3, 4, Direction.Up));
		// The match, then the fall that brings the special gem in.
		Settle(gc, 2);
		Assert.True(Dropped(gc));
	}

	// Swapping (4,3) up makes two matches at once, 4s in row 3 and 2s in row 4; swapping (7,6) up
	// later makes 1s in row 6, away from where the first matches fall.
	static readonly string[] twoSwaps = {
		"13131313", "24242424", "31313131", "42424242", "13242313", "24242424", "31313131", "42424212" };

	[Fact]
	public void MatchesInQuickSuccessionScoreMoreUntilTheMultiplierResets() {
		GameController gc = Start(twoSwaps);
		EventController.submitEvent(new TrySwapGemEvent(4, 3, Direction.Up));
		Settle(gc, 2);
		Assert.Equal(new[] { 1000, 2000 }, scored.Take(2));

		Settle(gc, 60);
		scored.Clear();
		EventController.submitEvent(new TrySwapGemEvent(7, 6, Direction.Up));
		Settle(gc, 2);
		Assert.Equal(1000, scored.First());
	}

	[Fact]
	public void APowerChargesFromGemsOfItsColourAndIsSpentWhenUsed() {
		PowerManager.unlockPower("hammer");
		PowerManager.save();
		// Swapping (1,1) up makes 1s in row 0: the hammer's colour.
		string[] ones = { "13131313", "21242424", "31313131", "42424242", "13131313", "24242424", "31313131", "42424242" };
		GameController gc = Start(ones, null, new { gameMode = "normal", amountOfGemTypes = 4, fixedPowers = "hammer", amountChoosablePowers = 0, powerParamInitialGemsNeeded = 3 });
		PowerBase hammer = gc.currentBoard.getPowers()[PowerType.Hammer];
		Assert.False(hammer.isReady);
		EventController.submitEvent(new TrySwapGemEvent(1, 1, Direction.Up));
		Settle(gc);
		Assert.True(hammer.isReady);

		EventController.submitEvent(new ActivatePowerEvent(PowerType.Hammer));
		Gem struck = gc.currentBoard.getGem(7, 7);
		EventController.submitEvent(new NextPowerPhaseEvent("space-click", 7, 7));
		Settle(gc);
		Assert.Equal(new[] { PowerType.Hammer }, finished);
		Assert.False(hammer.isReady);
		Assert.NotSame(struck, gc.currentBoard.getGem(7, 7));
	}

	[Fact]
	public void LevelProgressIsKeptPerProfileAndADeletedProfileStartsAgain() {
		UseSettings();
		LevelManager.load();
		LevelInfo won = LevelManager.getLevelInfo("Nile Delta", 0);
		won.numStars = 2;
		LevelManager.updateLevelInfo(won);
		LevelManager.unlockLevel("Nile Delta", 1);
		LevelManager.save();
		Profiles.setProfileName(0, "Ada");

		Profiles.setActiveSlot(1);
		Assert.True(LevelManager.getLevelInfo("Nile Delta", 1).isLocked);

		PlayerPrefs.Reload();
		Profiles.setActiveSlot(0);
		Assert.Equal("Ada", Profiles.getCurrentProfileName());
		Assert.False(LevelManager.getLevelInfo("Nile Delta", 1).isLocked);
		Assert.Equal(2, LevelManager.getLevelInfo("Nile Delta", 0).numStars);

		Profiles.deleteSlotContents(0);
		Profiles.setActiveSlot(0);
		Assert.True(LevelManager.getLevelInfo("Nile Delta", 1).isLocked);
		Assert.Equal("Jackie", Profiles.getCurrentProfileName());
	}

	[Fact]
	public void AnUnlockedAchievementIsStoredAndComesBackForItsProfileOnly() {
		UseSettings();
		AchievementSystem.loadCodeStaticAchievements();
		AchievementSystem.unlock(ProviderIds.TripleMatch);
		Assert.True(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);

		Profiles.setActiveSlot(1);
		Assert.False(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);
		Profiles.setActiveSlot(0);
		Assert.True(AchievementSystem.get(ProviderIds.TripleMatch).isUnlocked);
	}

	static void UseSettings() {
		GamePlayProperties props = SceneKit.Settings<GamePlayProperties>("GamePlayProperties");
		LevelManager.setGamePlayProperties(props);
		PowerManager.setGamePlayProperties(props);
	}

	readonly List<FailSwapEvent> missed = new List<FailSwapEvent>();
	readonly List<int> scored = new List<int>();
	readonly List<PowerType> finished = new List<PowerType>();
	public void onFailSwap(FailSwapEvent e) => missed.Add(e);
	public void onPlayerScored(PlayerScoredEvent e) => scored.Add(e.NewPoints);
	public void onPowerFinished(PowerFinishedEvent e) => finished.Add(e.type);
}

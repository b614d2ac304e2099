/*
 * Plays the main game scene through the host's commands: swaps, clicks and keys go in, and the
 * tests read the controller, the board view and the saved data. Most tests use a hand-written 8×8
 * board. Each row is a string of gem digits, with an 's' for a stopwatch, plus a matching grid of
 * cells to clear. Others open real Nile Delta levels. Together they cover winning and saving,
 * refused swaps, falls and cascades, special gems, hints, every way to lose, the stars, the
 * loadout and the pause menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The "MainGame" scene, played the way the host plays it.</summary>
public class MainGameTests : GameTest {
	// No three in a row; swapping (4,3) up makes a row of 4s in row 3, columns 2 to 4.
	static readonly string[] board = {
		"13131313", "24242424", "31313131", "42424242", "13141313", "24242424", "31313131", "42424242" };
	/// <summary>
	/// Marks row 3, columns 2 to 4, which are exactly the cells the (4,3) swap turns into a row of
	/// 4s, so that one swap clears every target.
	/// </summary>
	static readonly string[] row3ToClear = { "........", "........", "........", "..ooo...", "........", "........", "........", "........" };
	static readonly string[] cornerToClear = { "o.......", "........", "........", "........", "........", "........", "........", "........" };

	/// <summary>
	/// A loss shows on the current front-end screen, whose "Cause" text must equal the localized
	/// string for the given cause key.
	/// </summary>
	static void AssertLost(string cause) {
		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		Assert.Equal(Localization.localize(cause), FEManager.Instance.m_CurrentScreen.FindChildByName("Cause").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void WinningANormalLevelShowsTheSummaryAndUnlocksTheNextLevel() {
		Play("Nile Delta", 1);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(4);

		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		Assert.Equal("stars 3  cards: Wizard, The Scarab of the Delta 1 / 4  wallet 5  next: Nile Delta level 2 open", MainGameScene.SummaryText());
		// Level infos count from zero (Play stores number − 1), so index 1 is level 2, which this
		// win has opened.
		Assert.False(LevelManager.getLevelInfo("Nile Delta", 1).isLocked);
		// Reloading rereads the saved prefs, so the check below passes only if the unlock was
		// written out and not just held in memory.
		PlayerPrefs.Reload();
		Assert.Contains("Nile Delta_1;False", PlayerPrefs.GetString("_profile0_levelInfo"));
		EngineLoop.RunSeconds(6);
		int wallet = GameController.player.wallet;

		// Started again straight away, the level finds its achievements and card earned.
		Restart();
		Play("Nile Delta", 1);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(6);
		// Replaying after a restart adds nothing to the wallet, because the card and achievements
		// were already earned and saved.
		Assert.Equal(wallet, GameController.player.wallet);
		AssertNoErrors();
	}

	[Fact]
	public void ASwapThatMakesNoMatchIsRefusedAndTheGemsStay() {
		Play(board, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		string before = Game.currentBoard.ToString();
		Do("swipe 0 0 right");
		EngineLoop.RunSeconds(2);
		// A refused swap does not count as a move, and the board and view are left as they were.
		Assert.Equal(0, Game.numMoves);
		Assert.Equal(before, Game.currentBoard.ToString());
		AssertViewMatchesModel();
		// The gems are indexed row × 8 + column, so gems[0] is the gem at row 0, column 0, and it
		// must be back on its own cell.
		Assert.Equal(UIBoard.instance.GetPositionFor(0, 0), UIBoard.instance.gems[0].transform.position);
	}

	[Fact]
	public void AfterAMatchGemsFallInAndTheViewFollowsTheBoard() {
		Play(board, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(6);
		Assert.Equal(1, Game.numMoves);
		Assert.DoesNotContain("[]", Game.currentBoard.ToString());
		AssertViewMatchesModel();
		// For example, i = 19 gives row 19 / 8 = 2 and column 19 % 8 = 3; every gem must rest
		// exactly on its cell once the fall is over.
		for (int i = 0; i < 64; i++) Assert.Equal(UIBoard.instance.GetPositionFor(i / 8, i % 8), UIBoard.instance.gems[i].transform.position);
		AssertNoErrors();
	}

	[Fact]
	public void AnUnlockedMatchOfFourLeavesABombThatClearsItsSurroundings() {
		SpecialGemUnlockingSystem.unlock(GemType.PowerGemMatch4Type4);
		// Swapping (3,4) up completes 4,4,_,4 in row 2: a match of four.
		string[] four = { "13131313", "24242424", "31441431", "42424242", "13131313", "24242424", "31313131", "42424242" };
		Play(four, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		Do("swipe 3 4 up");
		// Scans all 64 cells for the bomb gem; getGem can return null for an empty cell, hence the
		// ?. operator.
		bool Dropped() => Enumerable.Range(0, 64).Any(i => Game.currentBoard.getGem(i / 8, i % 8)?.type == GemType.PowerGemMatch4Type4);
		Assert.True(EngineLoop.RunUntil(Dropped, 150));
		// It lands beside two more 4s, so the cascade matches it and it blows up its surroundings.
		Assert.True(EngineLoop.RunUntil(() => !Dropped(), 150));
		EngineLoop.RunSeconds(5);
		Assert.True(GameController.player.currentPoints > 2000);
		AssertViewMatchesModel();
		AssertNoErrors();
	}

	[Fact]
	public void TwoMatchesFromOneSwapScoreWithAGrowingMultiplier() {
		// Swapping (4,3) up makes 4s in row 3 and 2s in row 4 at once.
		string[] two = { "13131313", "24242424", "31313131", "42424242", "13242313", "24242424", "31313131", "42424242" };
		Play(two, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		int before = GameController.player.currentPoints;
		Do("swipe 4 3 up");
		// There is no extra wait here: Do has already let the game settle, so both matches are
		// scored by the time it returns.
		Assert.True(GameController.player.currentPoints - before >= 3000);
	}

	[Fact]
	public void AStopwatchSwappedAwayFreezesTheClock() {
		// Swapping (4,3) up puts the 4 beside two more and the stopwatch into row 4.
		string[] watch = { "13131313", "24242424", "31313131", "424s4242", "13141313", "24242424", "31313131", "42424242" };
		Play(watch, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		Do("swipe 4 3 up");
		// The stopwatch sets a freeze cooldown and shows the freeze text; the clock's timeElapsed
		// then stays unchanged over two seconds.
		Assert.True(Game.timeFreezeCooldown > 0);
		Assert.True(MainGameScreen.Instance.timeFreezeText.gameObject.activeSelf);
		float frozenAt = Game.timeElapsed;
		EngineLoop.RunSeconds(2);
		Assert.Equal(frozenAt, Game.timeElapsed);
		AssertNoErrors();
	}

	[Fact]
	public void TheHintPulsesAGemThatCanMakeAMatch() {
		Play(board, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		Do("click HintButton");
		PossibleMatch hint = Game.currentBoard.findPossibleMatch();
		UIGem gem = UIBoard.instance.gems[hint.possibleMatchMakingGem.row * 8 + hint.possibleMatchMakingGem.column];
		// The hint gem's index is again row × 8 + column; a scale above 1.05 shows it is pulsing.
		Assert.True(gem.transform.localScale.x > 1.05f);
	}

	[Fact]
	public void ABoardWithNoMoveLeftIsLostAsBroken() {
		// Rows alternate between 12341234 and 34123412; the game is left alone and must end by
		// itself with the broken-board cause.
		string[] stuck = { "12341234", "34123412", "12341234", "34123412", "12341234", "34123412", "12341234", "34123412" };
		Play(stuck, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		EngineLoop.RunSeconds(3);
		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		AssertLost("game.ui.loosecause.brokenboard");
	}

	[Fact]
	public void RunningOutOfMovesLosesAMoveLimitedLevel() {
		Play("Nile Delta", 2);
		Do("swipe 4 3 up");
		Do("wait 3");
		Do("swipe 4 3 up");
		Do("wait 5");
		// Level 2 limits moves: two swaps in a row at (4,3) are enough to run out of moves and
		// lose.
		AssertLost("game.ui.loosecause.movesout");
	}

	[Fact]
	public void ATimeLimitedLevelIsWonWithEnoughMatchesAndLostWithout() {
		// Level 3 is timed. One early swap and a 32-second run win it; replaying it with no swap,
		// the same run loses on time.
		Play("Nile Delta", 3);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(32);
		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		Assert.True(MainGameScreen.Instance.gameSummary.isRunning());

		Play("Nile Delta", 3);
		EngineLoop.RunSeconds(32);
		AssertLost("game.ui.loosecause.timeout");
	}

	[Fact]
	public void TheKeySwappedIntoTheLockWinsALockAndKeyLevel() {
		Play("Nile Delta", 4);
		Do("swipe 2 3 down");
		// Swiping (2,3) down carries the key into the lock, which counts one key used and goes on
		// to the summary.
		Assert.Equal(1, Game.numKeysUsed);
		Assert.True(EngineLoop.RunUntil(() => MainGameScreen.Instance.gameSummary.isRunning(), 300));
	}

	[Fact]
	public void StarsAreLostAsTimeRunsAndTheRestIsKeptWithTheWin() {
		// These star thresholds are tested against the time that runs: by this point it is past
		// star3 (4) but not star2 (20), so two stars are left.
		Play(board, row3ToClear, new { gameMode = "normal", amountOfGemTypes = 4, star1 = 30, star2 = 20, star3 = 4 });
		EngineLoop.RunSeconds(6);
		Assert.Equal(2, GameController.player.currentStars);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(3);
		// Index 0 is level 1, because Play stores number − 1; the two stars left at the win are
		// the ones saved.
		Assert.Equal(2, LevelManager.getLevelInfo("Nile Delta", 0).numStars);
	}

	[Fact]
	public void TheLoadoutLetsThePlayerPickThePowersToPlayWith() {
		// Six powers are unlocked and saved before the level opens, so the game stops at loadout
		// selection. Scenes.PlayLevel and a short run are used instead of Play, whose five-second
		// wait is meant for a game that starts straight away.
		foreach (string power in new[] { "hammer", "frenzy", "sliderow", "slidecolumn", "slidepuzzle", "rotate2" }) PowerManager.unlockPower(power);
		PowerManager.save();
		Scenes.PlayLevel("Nile Delta", 1);
		EngineLoop.RunSeconds(3);
		Assert.Equal(MainGameScreen.UIGameState.LoadoutSelection, MainGameScreen.gameState);
		Assert.True(MainGameScreen.Instance.uiLoadoutPanel.activeSelf);
		Assert.EndsWith("powers: Hammer Frenzy Rotate2 SlideRow SlideColumn SlidePuzzle", MainGameScene.LoadoutText());
		foreach (string power in new[] { "Frenzy", "SlideRow", "SlideColumn", "SlidePuzzle" }) Do("tapobj " + power);
		// Each tap toggles a power, and picked ones show with a '*'; once some are picked, the
		// start button appears in the text.
		Assert.EndsWith("powers: Hammer Frenzy* Rotate2 SlideRow* SlideColumn* SlidePuzzle*  [StartGameButton]", MainGameScene.LoadoutText());
		Do("click StartGameButton");
		EngineLoop.RunSeconds(3);
		Assert.Equal(MainGameScreen.UIGameState.Playing, MainGameScreen.gameState);
		// The board holds only the four powers that were picked; both sides are sorted, so the
		// order does not matter.
		Assert.Equal(new[] { PowerType.SlideRow, PowerType.SlideColumn, PowerType.SlidePuzzle, PowerType.Frenzy }.OrderBy(p => p), Game.currentBoard.getPowers().Keys.OrderBy(p => p));
	}

	[Fact]
	public void ThePauseMenuResumesRestartsAndQuits() {
		Play("Nile Delta", 1);
		Do("key Escape");
		EngineLoop.RunSeconds(1);
		Assert.Equal("PauseMenu", FEManager.Instance.m_CurrentScreen.name);
		float paused = Game.timeElapsed;
		EngineLoop.RunSeconds(2);
		// While the pause menu is open, the game clock does not move.
		Assert.Equal(paused, Game.timeElapsed);
		Do("click ResumeButton");
		Assert.Equal(MainGameScreen.UIGameState.Playing, MainGameScreen.gameState);

		Do("key Escape");
		Do("click RestartButton");
		// Restart goes back through loadout selection before play begins again, and the new game
		// starts with no moves made.
		EngineLoop.RunUntil(() => MainGameScreen.gameState == MainGameScreen.UIGameState.LoadoutSelection, 600);
		WaitForStart();
		Assert.Equal(MainGameScreen.UIGameState.Playing, MainGameScreen.gameState);
		Assert.Equal(0, Game.numMoves);

		Do("key Escape");
		Do("click QuitButton");
		EngineLoop.RunUntil(() => Application.loadedLevelName == "MapScreen", 600);
		Assert.Equal("MapScreen", Application.loadedLevelName);
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each power used through its button as a player does, with the host's typed commands: charged by
/// a match of its colour on the level's start board, then touched, dragged or clicked. Laguna
/// Veneta 1 has rotate2, slide row and slide column; Dark Forest 1 frenzy, slide puzzle, hammer.
/// </summary>
public class PowerTests : GameTest {
	/// <summary>The power events the game sends, in order.</summary>
	class PowerEvents : PowerActivatedEventListener, PowerFinishedEventListener, PowerCancelledEventListener {
		public readonly List<string> seen = new List<string>();
		public PowerEvents() {
			EventController.register<PowerActivatedEvent>(this);
			EventController.register<PowerFinishedEvent>(this);
			EventController.register<PowerCancelledEvent>(this);
		}
		public void onPowerActivated(PowerActivatedEvent e) => seen.Add("activated " + e.type);
		public void onPowerFinished(PowerFinishedEvent e) => seen.Add("finished " + e.type);
		public void onPowerCancelled(PowerCancelledEvent e) => seen.Add("cancelled " + e.type);
	}

	PowerEvents events;

	void Start(string location) {
		Play(location, 1);
		events = new PowerEvents();
	}

	/// <summary>The store's unlock action for the hammer, before the level loads.</summary>
	static void UnlockHammer() {
		PowerManager.setGamePlayProperties(SceneKit.Settings<GamePlayProperties>("GamePlayProperties"));
		PowerManager.load();
		PowerManager.unlockPower("hammer");
		PowerManager.save();
	}

	static void Do(params string[] lines) {
		foreach (string line in lines) GameTest.Do(line);
	}

	static PowerBase Power(PowerType type) => Game.currentBoard.getPowers()[type];

	static string[][] Gems() => Game.currentBoard.ToString().TrimEnd('\n').Split('\n').Select(r => r.Trim().Split(' ')).ToArray();

	static string[] Column(string[][] gems, int col) => gems.Select(r => r[col]).ToArray();

	/// <summary>The board with the square at (top, left) turned a quarter to the left, as the screen shows it.</summary>
	static string[][] TurnedLeft(string[][] b, int top, int left, int size) {
		string[][] turned = b.Select(r => r.ToArray()).ToArray();
		for (int r = top; r < top + size; r++) {
			for (int c = left; c < left + size; c++) turned[r][c] = b[top + c - left][left + size - 1 - (r - top)];
		}
		return turned;
	}

	/// <summary>The view shows the model's gems, each tile and gem back down in its own cell.</summary>
	static void AssertViewSettled() {
		AssertViewMatchesModel();
		UIBoard view = UIBoard.instance;
		for (int i = 0; i < view.tiles.Length; i++) {
			Vector3 home = view.GetPositionFor(i / 8, i % 8);
			Assert.True((view.tiles[i].transform.position - home).magnitude < 1, "tile " + i + " at " + view.tiles[i].transform.position);
			if (view.gems[i] != null) Assert.True((view.gems[i].transform.position - home).magnitude < 1, "gem " + i + " at " + view.gems[i].transform.position);
		}
	}

	/// <summary>A used power: activated and finished once, its charge spent, nothing active, the view showing the model.</summary>
	void AssertUsed(PowerType type) {
		Assert.Equal(new[] { "activated " + type, "finished " + type }, events.seen);
		Assert.Equal(0f, Power(type).progress);
		Assert.False(MainGameScreen.Instance.currentlyPowerIsActive);
		AssertViewSettled();
		AssertNoErrors();
	}

	/// <summary>A cancelled power: the board as it was, the charge kept, nothing active.</summary>
	void AssertCancelled(PowerType type, string[][] before) {
		Assert.Equal(new[] { "activated " + type, "cancelled " + type }, events.seen);
		Assert.Equal(before, Gems());
		Assert.True(Power(type).isReady);
		Assert.False(MainGameScreen.Instance.currentlyPowerIsActive);
		AssertViewSettled();
		AssertNoErrors();
	}

	[Fact]
	public void TheHammerBreaksTheGemItIsClickedOnto() {
		UnlockHammer();
		Start("Dark Forest");
		Do("swipe 6 1 up", "wait 3");
		Assert.True(Power(PowerType.Hammer).isReady);

		string[][] before = Gems();
		Do("click HammerButton", "tap 3 4", "wait 3");

		// The gems above the broken one fell into its cell.
		Assert.Equal(Column(before, 4).Take(3), Column(Gems(), 4).Skip(1).Take(3));
		AssertUsed(PowerType.Hammer);
	}

	[Fact]
	public void FrenzyAllowsSwapsWithoutAMatchThatDoNotCountAsMovesUntilItRunsOut() {
		Start("Dark Forest");
		Do("swipe 4 3 up", "wait 3");
		int moves = Game.numMoves;
		string[][] before = Gems();

		Do("tapobj Frenzy", "swipe 7 0 right");
		Assert.Equal(new[] { before[7][1], before[7][0] }, Gems()[7].Take(2));
		Assert.Equal(moves, Game.numMoves);

		Do("wait 12", "swipe 7 0 right");
		Assert.Equal(before[7][1], Gems()[7][0]);
		AssertUsed(PowerType.Frenzy);
	}

	[Fact]
	public void Rotate2TurnsTheAreaTheGearIsDroppedOnAsTheDragGoesRound() {
		Start("Laguna Veneta");
		Do("swipe 4 3 up", "wait 3");
		string[][] b = Gems();

		// The gear dropped on cell (6,5) picks rows 5-6, columns 4-5; a quarter turn to the left.
		Do("dragto Rotate2 6 5", "swipe 5 5 left", "wait 3");
		Assert.Equal(TurnedLeft(b, 5, 4, 2), Gems());
		AssertUsed(PowerType.Rotate2);
	}

	[Fact]
	public void Rotate3AndRotate4TurnTheirAreasAndUsingOneSpendsTheOthersCharge() {
		string[] gems = {
			"12121272",
			"34347741",
			"12121212",
			"77342121",
			"34743434",
			"12121212",
			"34343434",
			"12121212",
		};
		string[] tiles = { "o......o", "........", "........", "........", "........", "........", "........", "o......o" };
		Play(gems, tiles, new { gameMode = "normal", fixedPowers = "rotate3,rotate4", amountChoosablePowers = 0, powerParamInitialGemsNeeded = 3, powerParamIncrementalValue = 0, amountOfGemTypes = 4 });
		events = new PowerEvents();
		Do("swipe 4 2 up", "wait 3");
		Assert.True(Power(PowerType.Rotate4).isReady);
		string[][] b = Gems();

		// Rotate3's gear on cell (6,5) picks rows 5-7, columns 4-6, centred on that cell.
		Do("dragto Rotate3 6 5", "dragto 5 6 5 4", "wait 3");
		Assert.Equal(TurnedLeft(b, 5, 4, 3), Gems());
		AssertUsed(PowerType.Rotate3);
		Assert.Equal(0f, Power(PowerType.Rotate4).progress);

		events.seen.Clear();
		Do("swipe 0 6 down", "wait 3");
		b = Gems();
		// Rotate4's gear on cell (6,6) picks rows 4-7, columns 4-7, around that cell's top-left corner.
		Do("dragto Rotate4 6 6", "swipe 5 6 left", "wait 3");
		Assert.Equal(TurnedLeft(b, 4, 4, 4), Gems());
		AssertUsed(PowerType.Rotate4);
	}

	[Fact]
	public void SlideRowMovesTheRowTheButtonIsDraggedToWithItsTiles() {
		Start("Laguna Veneta");
		Do("swipe 6 1 up", "wait 3");
		string[][] before = Gems();

		Do("dragto SlideRow 7 0", "swipe 7 2 right", "wait 3");
		Assert.Equal(before[7].Skip(7).Concat(before[7].Take(7)), Gems()[7]);
		Assert.Equal(TileState.Normal, Game.currentBoard.getTile(7, 0).state);
		Assert.Equal(TileState.Normal, Game.currentBoard.getTile(7, 1).state);
		AssertUsed(PowerType.SlideRow);
	}

	[Fact]
	public void SlideColumnMovesTheColumnTheButtonIsDraggedTo() {
		Start("Laguna Veneta");
		Do("swipe 5 5 up", "wait 3");
		string[][] before = Gems();

		Do("dragto SlideColumn 3 0", "swipe 3 0 down", "wait 3");
		string[] column = Column(before, 0);
		Assert.Equal(column.Skip(7).Concat(column.Take(7)), Column(Gems(), 0));
		AssertUsed(PowerType.SlideColumn);
	}

	[Fact]
	public void SlidePuzzleSwapsTheBlockerWithTheGemItIsDraggedOnto() {
		Start("Dark Forest");
		Do("swipe 5 5 up", "wait 3");
		string gem = Gems()[6][3];

		Do("tapobj SlidePuzzle", "swipe 7 3 up", "wait 3");
		Assert.Equal(TileState.Empty, Game.currentBoard.getTile(6, 3).state);
		Assert.Null(Game.currentBoard.getGem(6, 3));
		Assert.Equal(gem, Gems()[7][3]);
		AssertUsed(PowerType.SlidePuzzle);
	}

	[Fact]
	public void AHammerBlowOnTheBlockerBreaksNothingAndKeepsTheHammer() {
		UnlockHammer();
		Start("Dark Forest");
		Do("swipe 6 1 up", "wait 3");
		string[][] before = Gems();

		Do("click HammerButton", "tap 7 3", "wait 3");
		AssertCancelled(PowerType.Hammer, before);
		Assert.Equal(TileState.Empty, Game.currentBoard.getTile(7, 3).state);
	}

	[Fact]
	public void TheRotateGearDroppedOffTheBoardOrTurnedBackIsCancelledAndKeepsItsCharge() {
		Start("Laguna Veneta");
		Do("tapobj Rotate2");
		Assert.Empty(events.seen);

		Do("swipe 4 3 up", "wait 3");
		string[][] before = Gems();
		Do("tapobj Rotate2", "wait 1");
		AssertCancelled(PowerType.Rotate2, before);

		events.seen.Clear();
		Do("dragto Rotate2 6 5", "dragto 5 5 5 5", "wait 1");
		AssertCancelled(PowerType.Rotate2, before);
	}

	[Fact]
	public void ATouchOffTheBoardCancelsThePowerAndKeepsItsCharge() {
		Start("Dark Forest");
		Do("swipe 5 5 up", "wait 3");
		string[][] before = Gems();

		Do("tapobj SlidePuzzle", "touch 1000 20");
		AssertCancelled(PowerType.SlidePuzzle, before);
	}
}

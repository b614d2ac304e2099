// The example that does the engine's part: it builds the scenes the game loads, runs their frames,
// turns typed lines into touches, clicks and keys, and prints the log and, as the renderer's
// stand-in, the board with score, moves and time.
//
//   dotnet run --project host                      the game from its boot scene
//   dotnet run --project host -- MainGame "Nile Delta" 1    one level straight away
//
// Typed commands, one per line (row and column count from 0, row 0 at the top):
//   swipe R C up|down|left|right   drag the gem at row R, column C one cell that way
//   tap R C                        touch the board cell at row R, column C
//   touch X Y | drag X Y X2 Y2     touch or drag at screen pixels
//   click NAME                     click the button on the object named NAME
//   key NAME                       press a key (Escape, F9, ...)
//   wait SECONDS                   let the game run
//   board                          print the board again
//   quit
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program {
	static int Main(string[] args) {
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Install();
		string[] plain = args.Where(a => !a.StartsWith("-")).ToArray();
		if (args.Length > 1 && args[0] == "-locale") plain = plain.Skip(1).ToArray();
		if (plain.Length >= 3 && plain[0] == "MainGame") Scenes.PlayLevel(plain[1], int.Parse(plain[2]));
		else EngineLoop.LoadScene(plain.Length > 0 ? plain[0] : Scenes.Names[0]);
		EngineLoop.RunSeconds(3);
		PrintStatus();

		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			try {
				if (!Commands.Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) Console.WriteLine("?? " + line);
			} catch (Exception e) {
				Console.WriteLine("!! " + e.Message);
			}
			PrintStatus();
		}
		Application.Quit();
		return 0;
	}

	static void PrintStatus() {
		GameController gc = MainGameScreen.gameController;
		if (Application.loadedLevelName == "MainGame" && gc != null && gc.currentBoard != null && MainGameScreen.Instance != null) {
			Console.WriteLine("[board] " + MainGameScreen.currentLevel.location + " level " + (MainGameScreen.currentLevel.number + 1)
				+ " (" + MainGameScreen.currentLevel.gameMode + ")  score " + GameController.player.currentPoints + "  moves " + gc.numMoves
				+ "  time " + gc.timeElapsed.ToString("0.0") + "  state " + MainGameScreen.gameState);
			string[] rows = gc.currentBoard.ToString().TrimEnd('\n').Split('\n');
			for (int r = 0; r < rows.Length; r++) {
				string tiles = string.Concat(Enumerable.Range(0, gc.currentBoard.width).Select(c => TileCode(gc.currentBoard.getTile(r, c))));
				Console.WriteLine("  " + r + ": " + rows[r] + " | " + tiles);
			}
		} else {
			Console.WriteLine("[scene] " + Application.loadedLevelName);
		}
	}

	/// <summary>A tile as one letter: o still to clear, . cleared, E empty, 1-3 caged, K keyed lock.</summary>
	static char TileCode(Tile tile) {
		if (tile == null) return ' ';
		switch (tile.state) {
			case TileState.Normal: return 'o';
			case TileState.Empty: return 'E';
			case TileState.Caged: return '1';
			case TileState.Caged2: return '2';
			case TileState.Caged3: return '3';
			case TileState.KeyedLock: return 'K';
			default: return '.';
		}
	}
}

/// <summary>Typed input turned into what a touch screen, mouse, keyboard or button delivers.</summary>
public static class Commands {
	public static float settleSeconds = 1.5f;

	public static bool Run(string[] w) {
		switch (w[0]) {
			case "swipe": Swipe(int.Parse(w[1]), int.Parse(w[2]), w[3]); break;
			case "tap": Tap(Cell(int.Parse(w[1]), int.Parse(w[2]))); break;
			case "touch": Tap(new Vector2(F(w[1]), F(w[2]))); break;
			case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
			case "click": Click(w[1]); break;
			case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
			case "wait": EngineLoop.RunSeconds(F(w[1])); return true;
			case "board": return true;
			default: return false;
		}
		EngineLoop.RunSeconds(settleSeconds);
		return true;
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>The screen point of a board cell's centre.</summary>
	public static Vector2 Cell(int row, int col) => Camera.main.WorldToScreenPoint(UIBoard.instance.GetPositionFor(row, col));

	public static void Swipe(int row, int col, string dir) {
		Direction d = (Direction)Enum.Parse(typeof(Direction), dir, true);
		UIBoard.instance.MoveByOne(row, col, d, out int row2, out int col2);
		Drag(Cell(row, col), Cell(row2, col2));
	}

	public static void Tap(Vector2 at) {
		InputFeed.Press(at);
		EngineLoop.RunFrame();
		InputFeed.Release();
		EngineLoop.RunFrame();
	}

	public static void Drag(Vector2 from, Vector2 to) {
		InputFeed.Press(from);
		EngineLoop.RunFrame();
		for (int i = 1; i <= 4; i++) {
			InputFeed.MoveTo(Vector2.Lerp(from, to, i / 4f));
			EngineLoop.RunFrame();
		}
		InputFeed.Release();
		EngineLoop.RunFrame();
	}

	/// <summary>Clicks the active button on the object with that name, as the pointer would.</summary>
	public static void Click(string name) {
		Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
		if (button == null) throw new ArgumentException("no active button named " + name);
		button.OnPointerClick(new PointerEventData(EventSystem.current));
	}

	public static void Key(KeyCode k) {
		InputFeed.KeyDown(k);
		EngineLoop.RunFrame();
		InputFeed.KeyUp(k);
		EngineLoop.RunFrame();
	}
}

// The example that does the engine's part: it builds the scenes the game loads, runs their frames,
// turns typed lines into touches, clicks and keys, and prints the log and, as the renderer's
// stand-in, the board with score, moves and time.
//
//   dotnet run --project host                      the game from its boot scene
//   dotnet run --project host -- MainGame "Nile Delta" 1    one level straight away
//   dotnet run --project host -- LevelSelectScreen "Nile Delta"    the older level selection of a location
//   The stats receiver listens on 127.0.0.1 (STATS_RECEIVER=PORT picks its port), the game's posts
//   go to it and the host prints the rows; ANALYTICS_URL points the posts elsewhere instead.
//
// Typed commands, one per line (row and column count from 0, row 0 at the top):
//   swipe R C up|down|left|right   drag the gem at row R, column C one cell that way
//   tap R C                        touch the board cell at row R, column C
//   touch X Y | drag X Y X2 Y2     touch or drag at screen pixels
//   tapobj NAME                    touch the screen point where the object named NAME is
//   dragto NAME R C | dragto R C R2 C2   drag from that object, or from a cell, to the cell R C / R2 C2
//   click NAME                     click the button on the object named NAME (or PARENT/NAME)
//   type NAME TEXT                 type TEXT into the input field on NAME and press Enter
//   pick NAME OPTION               choose the option of the dropdown on NAME
//   dragobj NAME X Y               press the UI element NAME and drag it to screen pixels X Y
//   key NAME                       press a key (Escape, F9, ...)
//   gui TEXT                       click the on-screen GUI button or toggle whose label holds TEXT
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
		BootScene.StartStatsReceiverIfAsked();
		string[] plain = args.Where(a => !a.StartsWith("-")).ToArray();
		if (args.Length > 1 && args[0] == "-locale") plain = plain.Skip(1).ToArray();
		if (plain.Length >= 3 && plain[0] == "MainGame") Scenes.PlayLevel(plain[1], int.Parse(plain[2]));
		else if (plain.Length >= 1 && plain[0] == "LevelSelectScreen") OlderScenes.SelectLocation(plain.Length > 1 ? plain[1] : "Nile Delta");
		else EngineLoop.LoadScene(plain.Length > 0 ? plain[0] : Scenes.Names[0]);
		EngineLoop.RunSeconds(Application.loadedLevelName == Scenes.Names[0] ? 1 : 5);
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
			if (Application.isQuitting) return 0;
		}
		Application.Quit();
		return 0;
	}

	static void PrintStatus() {
		GameController gc = MainGameScreen.gameController;
		if (Application.loadedLevelName == "MainGame" && gc != null && gc.currentBoard != null && MainGameScreen.Instance != null) {
			Console.WriteLine("[board] " + MainGameScreen.currentLevel.location + " level " + (MainGameScreen.currentLevel.number + 1)
				+ " (" + MainGameScreen.currentLevel.gameMode + ")  score " + GameController.player.currentPoints + "  moves " + gc.numMoves
				+ "  time " + gc.timeElapsed.ToString("0.0") + "  stars " + GameController.player.currentStars + "  state " + MainGameScreen.gameState);
			if (gc.currentBoard.getPowers().Count > 0) {
				Console.WriteLine("[powers] " + string.Join("  ", gc.currentBoard.getPowers().Values.Select(p => p.type + " " + Mathf.RoundToInt(p.progress * 100) + "%")));
			}
			string[] rows = gc.currentBoard.ToString().TrimEnd('\n').Split('\n');
			for (int r = 0; r < rows.Length; r++) {
				string tiles = string.Concat(Enumerable.Range(0, gc.currentBoard.width).Select(c => TileCode(gc.currentBoard.getTile(r, c))));
				Console.WriteLine("  " + r + ": " + rows[r] + " | " + tiles);
			}
			var enlarged = Enumerable.Range(0, UIBoard.instance.gems.Length)
				.Where(i => UIBoard.instance.gems[i] != null && UIBoard.instance.gems[i].transform.localScale.x > 1.05f)
				.Select(i => "(" + i / gc.currentBoard.width + "," + i % gc.currentBoard.width + ")").ToArray();
			if (enlarged.Length > 0) Console.WriteLine("[view] gems drawn enlarged: " + string.Join(" ", enlarged));
		} else {
			Console.WriteLine("[scene] " + Application.loadedLevelName);
			string shown = Application.loadedLevelName == "MapScreen" ? MapScene.Status()
				: Application.loadedLevelName == Scenes.Names[0] ? BootScene.Status() : OlderScenes.Status(Application.loadedLevelName);
			if (shown != "") Console.WriteLine(shown);
			if (Application.loadedLevelName == "MapScreen" && StorePanel.Status() is string store && store != "") Console.WriteLine(store);
		}
		if (Application.loadedLevelName == "MainGame" && MainGameScene.TutorialText() is string tutorial) Console.WriteLine("[tutorial] " + tutorial);
		if (Application.loadedLevelName == "MainGame" && MainGameScene.LoadoutText() is string loadout) Console.WriteLine("[loadout] " + loadout);
		if (Application.loadedLevelName == "MainGame" && MainGameScene.SummaryText() is string summary) Console.WriteLine("[summary] " + summary);
		if (Application.loadedLevelName == "HowToPlayTutorial" && HowToPlayScene.ShownPanel() is string panel) Console.WriteLine("[panel] " + panel);
		if (GUI.controls.Count > 0) Console.WriteLine("[gui] " + string.Join(" | ", GUI.controls));
		GameObject screen = FEManager.Instance != null ? FEManager.Instance.m_CurrentScreen : null;
		if (screen != null) {
			Console.WriteLine("[screen] " + screen.name + ": " + string.Join(" | ", screen.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "")));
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
			case "tapobj": Tap(ScreenPointOf(string.Join(" ", w.Skip(1)))); break;
			case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
			case "dragto": DragTo(w); break;
			case "click": Click(w[1]); EngineLoop.RunSeconds(1.2f); return true;
			case "type": Type(w[1], string.Join(" ", w.Skip(2))); break;
			case "pick": Pick(w[1], string.Join(" ", w.Skip(2))); break;
			case "dragobj": DragObject(w[1], new Vector2(F(w[2]), F(w[3]))); break;
			case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
			case "gui": Gui(string.Join(" ", w.Skip(1))); break;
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

	/// <summary>
	/// The screen point of an active object's position, seen through the main camera, or through
	/// the first other camera that has it on screen. Of several objects so named, the first drawn
	/// (not scaled to nothing) and on screen.
	/// </summary>
	public static Vector2 ScreenPointOf(string name) {
		Camera[] cameras = new[] { Camera.main }.Concat(UnityEngine.Object.FindObjectsOfType<Camera>().OrderByDescending(c => c.depth)).Where(c => c != null).ToArray();
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name && g.transform.lossyScale.x != 0)) {
			foreach (Camera cam in cameras) {
				Vector3 p = cam.WorldToScreenPoint(go.transform.position);
				if (p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height) return p;
			}
		}
		throw new ArgumentException("no object named " + name + " on screen");
	}

	/// <summary>dragto NAME R C or dragto R C R2 C2: a drag from an object or a cell to a cell's centre.</summary>
	static void DragTo(string[] w) {
		bool fromCell = int.TryParse(w[1], out int row);
		Vector2 from = fromCell ? Cell(row, int.Parse(w[2])) : ScreenPointOf(w[1]);
		int to = fromCell ? 3 : 2;
		Drag(from, Cell(int.Parse(w[to]), int.Parse(w[to + 1])));
	}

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

	/// <summary>Clicks the active button on the object with that name, as the pointer would; without a button, the object's other click handlers.</summary>
	public static void Click(string name) {
		Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => IsNamed(b.gameObject, name));
		IPointerClickHandler[] others = button != null ? new IPointerClickHandler[] { button }
			: GameObject.Find(name)?.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
		if (others == null || others.Length == 0) throw new ArgumentException("no active button named " + name);
		foreach (IPointerClickHandler h in others) h.OnPointerClick(new PointerEventData(EventSystem.current));
	}

	/// <summary>Whether the object has that name; "A/B" names an object B whose parent is A.</summary>
	static bool IsNamed(GameObject go, string name) {
		string[] parts = name.Split('/');
		for (int i = parts.Length - 1; i >= 0; i--) {
			if (go == null || go.name != parts[i]) return false;
			go = go.transform.parent?.gameObject;
		}
		return true;
	}

	/// <summary>Types into the input field on the object (or under it) and presses Enter: the field's change and end-of-edit events.</summary>
	public static void Type(string name, string text) {
		InputField field = GameObject.Find(name)?.GetComponentInChildren<InputField>();
		if (field == null || !field.interactable) throw new ArgumentException("no active input field named " + name);
		field.ActivateInputField();
		field.text = text;
		field.onEndEdit.Invoke(text);
		field.DeactivateInputField();
	}

	/// <summary>Opens the dropdown on the object and chooses the option with that text.</summary>
	public static void Pick(string name, string option) {
		Dropdown dropdown = GameObject.Find(name)?.GetComponentInChildren<Dropdown>();
		if (dropdown == null || !dropdown.interactable) throw new ArgumentException("no active dropdown named " + name + " that takes a choice");
		int index = dropdown.options.FindIndex(o => o.text == option);
		if (index < 0) throw new ArgumentException("no option " + option + " in " + name);
		dropdown.value = index;
	}

	/// <summary>
	/// Presses a UI element (a screen-space one: its position is in pixels), drags the pointer to
	/// the point and releases it; the element's pointer-down, drag and pointer-up handlers get the
	/// press, the moves and the release, as the event system gives them.
	/// </summary>
	public static void DragObject(string name, Vector2 to) {
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object named " + name);
		Vector2 from = go.transform.position;
		InputFeed.Press(from);
		foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(EventSystem.current) { position = from });
		foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(new PointerEventData(EventSystem.current) { position = from });
		EngineLoop.RunFrame();
		for (int i = 1; i <= 4; i++) {
			Vector2 at = Vector2.Lerp(from, to, i / 4f);
			InputFeed.MoveTo(at);
			foreach (IDragHandler h in go.GetComponents<IDragHandler>()) h.OnDrag(new PointerEventData(EventSystem.current) { position = at });
			EngineLoop.RunFrame();
		}
		InputFeed.Release();
		foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(EventSystem.current) { position = to });
		foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(new PointerEventData(EventSystem.current) { position = to });
		EngineLoop.RunFrame();
	}

	/// <summary>Clicks the GUI button or toggle the last frame drew with a label holding the text.</summary>
	public static void Gui(string text) {
		string label = GUI.controls.FirstOrDefault(c => c.Contains(text));
		if (label == null) throw new ArgumentException("no GUI control labelled " + text);
		GUI.clickedLabel = label;
		EngineLoop.RunFrame();
		GUI.clickedLabel = null;
	}

	public static void Key(KeyCode k) {
		InputFeed.KeyDown(k);
		EngineLoop.RunFrame();
		InputFeed.KeyUp(k);
		EngineLoop.RunFrame();
	}
}

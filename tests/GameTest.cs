using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as the program does: its own data folder, an empty engine, the game's static
/// state as at start, the host's scenes installed; the log is kept for the test to read.
/// </summary>
public abstract class GameTest : IDisposable {
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> log = new List<string>();

	protected GameTest() {
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		// The game's stats posts go to a port on this machine where nothing listens.
		Environment.SetEnvironmentVariable("ANALYTICS_URL", "http://127.0.0.1:9/analytics.php");
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		ResetStatics();
		UnityEngine.Random.InitState(7);
		EngineLoop.log = (type, text) => log.Add(type + ": " + text);
		Scenes.Install();
		Commands.settleSeconds = 1.5f;
	}

	public void Dispose() {
		EngineLoop.Reset();
		Directory.Delete(dataPath, true);
	}

	/// <summary>Each static field's first value; collections as a copy of their first contents.</summary>
	static Dictionary<FieldInfo, object> initial;
	static Achievement[] registered;

	static object Copy(object v) => v is Array a ? a.Clone()
		: v is System.Collections.ICollection && v.GetType().IsGenericType ? Activator.CreateInstance(v.GetType(), v)
		: v;

	/// <summary>
	/// As a new process: every static field back to the value it had when the program started
	/// (collections and the game's own helper objects made anew), and the saved profiles read as
	/// Profiles' static constructor reads them. The achievements the game registers once a process
	/// are the registered ones again, in their first state.
	/// </summary>
	static void ResetStatics() {
		const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		var fields = new[] { typeof(GameController).Assembly, typeof(Scenes).Assembly }
			.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition && t != typeof(AchievementSystem))
			.SelectMany(t => t.GetFields(flags)).Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (initial == null) {
			AchievementSystem.loadCodeStaticAchievements();
			registered = AchievementSystem.getAll().ToArray();
			initial = fields.ToDictionary(f => f, f => Copy(f.GetValue(null)));
			return;
		}
		foreach (var pair in initial) {
			object v = Copy(pair.Value);
			if (v != null && v.GetType().Assembly == typeof(GameController).Assembly && v.GetType().GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(v.GetType());
			pair.Key.SetValue(null, v);
		}
		typeof(Profiles).GetMethod("loadProfiles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		AchievementSystem.setProvider(new AchievementProviderLocalStorage());
		typeof(AchievementSystem).GetField("achievements", flags).SetValue(null, registered.ToDictionary(a => a.id));
		foreach (Achievement a in registered) { a.state = Achievement.State.Revealed; a.currentSteps = 0; }
	}

	/// <summary>The program quits (saving its PlayerPrefs, as Unity does) and starts again on the same saved data.</summary>
	protected static void Restart() {
		PlayerPrefs.Save();
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		ResetStatics();
		Scenes.Install();
	}

	protected IEnumerable<string> Errors => log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error"));

	protected void AssertNoErrors() => Xunit.Assert.True(!Errors.Any(), string.Join("\n", Errors.Distinct()));

	/// <summary>The running game's controller and board.</summary>
	protected static GameController Game => MainGameScreen.gameController;

	/// <summary>Opens a level the way the map does and runs until the game has started.</summary>
	protected void Play(string location, int number) {
		Scenes.PlayLevel(location, number);
		WaitForStart();
	}

	/// <summary>Opens a level written for the test in place of a location's level.</summary>
	protected void Play(string[] gems, string[] tiles, object properties, string location = "Nile Delta", int number = 1) {
		Common.Prefabs();
		LevelManager.setGamePlayProperties(SceneKit.Settings<GamePlayProperties>("GamePlayProperties"));
		LevelManager.load();
		Level level = Level.parse(TestLevels.Json(gems, tiles, properties));
		level.location = location;
		level.number = number - 1;
		MainGameScreen.currentLevel = level;
		EngineLoop.LoadScene("MainGame");
		WaitForStart();
	}

	/// <summary>As the host does after a scene load: the board comes in and the game starts.</summary>
	protected static void WaitForStart() => EngineLoop.RunSeconds(5);

	/// <summary>Types one line of host input (and lets the game settle as the host does).</summary>
	protected static void Do(string line) => Xunit.Assert.True(Commands.Run(line.Split(' ')), line);

	/// <summary>The view shows what the model holds.</summary>
	protected static void AssertViewMatchesModel() => Xunit.Assert.Equal(Game.currentBoard.ToString(), UIBoard.instance.ToString());
}

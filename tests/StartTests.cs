/*
 * Boots the game through its first scene and checks what happens before the map: the first
 * resolution, the shader warm-up, the splash and intro movie, moving an old save onto profile 0,
 * the how-to-play and tutorial scenes, the locale chosen by the language file, and the stats posts
 * to a local receiver. Boot and BootUntil load the first scene and run frames. ErrorsBefore limits
 * error checks to the part of the log before a given scene loads. The window, the language file's
 * text and the stats address live outside the test's data folder, so they are captured or set per
 * test and put back in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Implements IDisposable so the state captured in its fields is put back after each test.
/// </summary>
public class StartTests : GameTest, IDisposable {
	static string StreamingAssets => Application.streamingAssetsPath;
	static string LanguageFile => Path.Combine(StreamingAssets, "language.cfg");
	/// <summary>
	/// Captured at construction, before any test changes the window.
	/// </summary>
	readonly (int w, int h, bool full) screen = (Screen.width, Screen.height, Screen.fullScreen);
	/// <summary>
	/// The language file's text as the test found it, written back on dispose after the locale test
	/// overwrites it.
	/// </summary>
	readonly string language = File.ReadAllText(LanguageFile);

	/// <summary>What a test changed outside its data folder goes back: the window, the language file, the stats address.</summary>
	void IDisposable.Dispose() {
		Screen.SetResolution(screen.w, screen.h, screen.full);
		File.WriteAllText(LanguageFile, language);
		// Clearing the variable keeps the next test from posting to a receiver that is already
		// closed.
		Environment.SetEnvironmentVariable("ANALYTICS_URL", null);
		Dispose();
	}

	/// <summary>Starts the program as the host does: the boot scene, then frames.</summary>
	void Boot(float seconds) {
		EngineLoop.LoadScene(Scenes.Names[0]);
		EngineLoop.RunSeconds(seconds);
	}

	/// <summary>Starts the program and runs until the scene is loaded: past the splash, the intro movie (5 s) and the logo (3 s).</summary>
	void BootUntil(string scene) {
		Boot(0);
		// Runs until the named scene loads; the splash, movie and logo take several seconds, so a
		// short fixed wait would not be enough.
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == scene, 900), string.Join("\n", log));
	}

	/// <summary>
	/// Keeps only the errors logged before the scene's load line. A repeated error text is placed
	/// by its first occurrence, and if the load line is missing, its index is -1 and no error
	/// counts.
	/// </summary>
	IEnumerable<string> ErrorsBefore(string scene) => Errors.Where(e => log.IndexOf(e) < log.IndexOf("Log: [scene] " + scene));

	[Fact]
	public void TheStartScreenSetsTheFirstResolutionOnceWarmsShadersAndHandsOnTheStoreItems() {
		Boot(1);
		StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();
		// The start screen hands on the same StoreItems settings object that SceneKit returns.
		Assert.Same(SceneKit.Settings<StoreItemEditor>("StoreItems"), StartScreen.storeItems);
		Assert.True(start.shadersToWarmUp.isWarmedUp);
		// Only the high-quality shader set is warmed; the low-quality one is not.
		Assert.False(start.shadersToWarmUpLQ.isWarmedUp);
		// On a first start, 1920 by 1080 is stored to the prefs.
		Assert.Equal((1920, 1080), (PlayerPrefs.GetInt("sw"), PlayerPrefs.GetInt("sh")));
		Assert.Equal("rev. 1", start.revNumberText.text);
		Assert.Equal("StartScreen", Application.loadedLevelName);

		Restart();
		// A window set before the second boot is kept: the first-start resolution is not applied
		// again, and the stored width stays as first written.
		Screen.SetResolution(1280, 720, false);
		Boot(1);
		Assert.Equal((1280, 720), (Screen.width, Screen.height));
		Assert.Equal(1920, PlayerPrefs.GetInt("sw"));
		AssertNoErrors();
	}

	[Fact]
	public void TheSplashOfTheQualityLevelShowsThenTheMovieAndAClickSkipsThem() {
		Boot(0);
		StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();
		Sprite logo = start.splashImage.sprite;
		// Two frames in, the splash shows the high-quality image; by 3.6 s it is back to its
		// starting sprite and the movie canvas is up.
		EngineLoop.RunFrames(2);
		Assert.Equal("splash_highq.png", start.splashImage.sprite.texture.name);
		EngineLoop.RunSeconds(3.6f);
		Assert.Same(logo, start.splashImage.sprite);
		Assert.True(start.videoCanvasWindows.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "HowToPlayTutorial", 900));

		Restart();
		Boot(1);
		// A tap during the start skips the rest: the game scene loads at once and the next frame
		// moves on to the map.
		Commands.Tap(new Vector2(500, 400));
		Assert.Equal("MainGame", Application.loadedLevelName);
		EngineLoop.RunFrames(1);
		Assert.Equal("MapScreen", Application.loadedLevelName);
		Assert.True(!ErrorsBefore("MapScreen").Any(), string.Join("\n", log));
	}

	[Fact]
	public void AnOldSaveMovesOntoProfileZeroAndItsPlayerGoesStraightToTheMap() {
		// Keys written the old way, without a profile prefix and with no _ver key set.
		PlayerPrefs.SetString("unlockedPowers", "rotate2");
		PlayerPrefs.SetString("lockedPowers", "rotate3;rotate4");
		PlayerPrefs.SetString("default_player", "wallet$^°$7");
		PlayerPrefs.SetString("_lastLocation", "Laguna Veneta");
		PlayerPrefs.SetInt("tutorialAlreadyShown", 1);
		PlayerPrefs.SetInt("_lockCairo", 1);
		PlayerPrefs.Save();

		Boot(0);
		// Reload reads back what the boot saved.
		PlayerPrefs.Reload();
		Assert.Equal("rotate2", PlayerPrefs.GetString("_profile0_unlockedPowers"));
		Assert.Equal("rotate3;rotate4", PlayerPrefs.GetString("_profile0_lockedPowers"));
		Assert.Equal("wallet$^°$7", PlayerPrefs.GetString("_profile0_player"));
		Assert.Equal("Laguna Veneta", PlayerPrefs.GetString("_profile0_lastLocation"));
		Assert.Equal(1, PlayerPrefs.GetInt("_profile0_lockCairo"));
		// The version key is written once the move is done.
		Assert.Equal("2015-11-27 15:26", PlayerPrefs.GetString("_ver"));
		Assert.Equal(0, PlayerPrefs.GetInt("_curProfile", -1));
		// A profile list is created with a default name for slot 0.
		Assert.StartsWith("Jackie@;@", PlayerPrefs.GetString("_profiles"));
		// The listed old keys are gone once moved.
		Assert.DoesNotContain(new[] { "unlockedPowers", "default_player", "_lastLocation", "tutorialAlreadyShown", "_lockCairo" }, PlayerPrefs.HasKey);

		// The old save had already seen the tutorial, so its player goes straight to the map, on
		// the saved location.
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "MapScreen", 900));
		Assert.Equal("Laguna Veneta", MapScreen.currentLocation);
		Assert.True(!ErrorsBefore("MapScreen").Any(), string.Join("\n", log));
	}

	[Fact]
	public void ASaveOfTheCurrentVersionIsLeftAsItIs() {
		// With _ver already at DB_VERSION nothing is moved: the unprefixed key stays, and no
		// profile copy is made.
		PlayerPrefs.SetString("_ver", StartScreen.DB_VERSION);
		PlayerPrefs.SetString("_profile0_unlockedPowers", "frenzy");
		PlayerPrefs.SetString("_lastLocation", "kept");
		PlayerPrefs.Save();
		Boot(0);
		Assert.Equal("frenzy", PlayerPrefs.GetString("_profile0_unlockedPowers"));
		Assert.Equal("kept", PlayerPrefs.GetString("_lastLocation"));
		Assert.False(PlayerPrefs.HasKey("_profile0_lastLocation"));
	}

	[Fact]
	public void TheIntroMoviePlaysToItsEndOrUntilAClickThenShowsTheLogo() {
		// The movie's canvas shows after the splash.
		Boot(3.6f);
		GameObject canvas = UnityEngine.Object.FindObjectOfType<StartScreen>().videoCanvasWindows;
		IntroMoviePlayer player = canvas.GetComponentInChildren<IntroMoviePlayer>();
		GameObject logo = canvas.transform.Find("AfterMovie").gameObject;
		// At 3.6 + 4.5 = 8.1 s the movie still plays and the logo is hidden; 0.6 s later, past the
		// movie's 5 s, it has stopped, its player is hidden and the logo shows.
		EngineLoop.RunSeconds(4.5f);
		Assert.True(player.movie.isPlaying);
		Assert.False(logo.activeSelf);
		EngineLoop.RunSeconds(0.6f);
		Assert.False(player.movie.isPlaying);
		Assert.False(player.gameObject.activeSelf);
		Assert.True(logo.activeSelf);

		Restart();
		Boot(3.6f);
		canvas = UnityEngine.Object.FindObjectOfType<StartScreen>().videoCanvasWindows;
		player = canvas.GetComponentInChildren<IntroMoviePlayer>();
		EngineLoop.RunSeconds(0.5f);
		// A press half a second into the movie stops it on the next frame and brings up the logo.
		InputFeed.Press(new Vector2(500, 400));
		EngineLoop.RunFrame();
		Assert.False(player.movie.isPlaying);
		Assert.True(canvas.transform.Find("AfterMovie").gameObject.activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void ANewProfileIsSentToHowToPlayOnceAndToTheMapFromThenOn() {
		BootUntil("HowToPlayTutorial");
		// The scene log shows the game scene loading between the start screen and how-to-play;
		// Substring(13) drops the "Log: [scene] " prefix.
		Assert.Equal(new[] { "StartScreen", "MainGame", "HowToPlayTutorial" }, log.Where(l => l.StartsWith("Log: [scene]")).Select(l => l.Substring(13)));
		Assert.False(MainGameScreen.isOnlyForPrecaching);

		Restart();
		// After a restart the same profile goes straight to the map, on Nile Delta.
		BootUntil("MapScreen");
		Assert.Equal("Nile Delta", MapScreen.currentLocation);
		Assert.True(!ErrorsBefore("MapScreen").Any(), string.Join("\n", log));
	}

	[Fact]
	public void HowToPlayCrossFadesItsPanelsOnNextAndOpensTheMapAfterTheLast() {
		BootUntil("HowToPlayTutorial");
		EngineLoop.RunSeconds(1);
		UIHowToPlayTutorial howTo = UnityEngine.Object.FindObjectOfType<UIHowToPlayTutorial>();
		// At first only the first panel is visible, and the exit button shows.
		Assert.Equal(new[] { 1f, 0, 0, 0 }, howTo.panels.Select(p => p.alpha));
		Assert.True(howTo.btnExit.gameObject.activeSelf);
		Assert.StartsWith("Panel1: Swap two neighbouring gems", HowToPlayScene.ShownPanel());
		// Each Next fades the shown panel out and the next one in; 1.2 s lets the cross-fade
		// finish before the alphas are read.
		for (int i = 1; i < HowToPlayScene.Panels; i++) {
			Commands.Click("NextButton");
			EngineLoop.RunSeconds(1.2f);
			Assert.Equal(Enumerable.Range(0, HowToPlayScene.Panels).Select(p => p == i ? 1f : 0), howTo.panels.Select(p => p.alpha));
		}
		Assert.Equal("HowToPlayTutorial", Application.loadedLevelName);
		// Next on the last panel loads the map within two frames.
		Commands.Click("NextButton");
		EngineLoop.RunFrames(2);
		Assert.Equal("MapScreen", Application.loadedLevelName);
		Assert.True(!ErrorsBefore("MapScreen").Any(), string.Join("\n", log));
	}

	[Fact]
	public void TheExitButtonLeavesHowToPlayForTheMap() {
		EngineLoop.LoadScene("HowToPlayTutorial");
		EngineLoop.RunSeconds(1);
		Commands.Click("ExitButton");
		// The exit works after a delay: at 0.5 s the scene is unchanged, and by 1.5 s the map has
		// loaded.
		EngineLoop.RunSeconds(0.5f);
		Assert.Equal("HowToPlayTutorial", Application.loadedLevelName);
		EngineLoop.RunSeconds(1);
		Assert.Equal("MapScreen", Application.loadedLevelName);
	}

	/// <summary>
	/// Records the queue that last sent the finished event.
	/// </summary>
	class TutorialWatch : TutorialFinishedEventListener {
		public UIAnimationQueue finished;
		public void onTutorialFinished(TutorialFinishedEvent e) => finished = e.tutorial;
	}

	[Fact]
	public void TheFrenzyTutorialLevelPlaysThroughItsQueueAndReturnsToTheMap() {
		Play("Tutorials", 4);
		// Tutorial level 4 sets up the frenzy queue; the watcher is registered after the level
		// loads, so it sees this queue's finish.
		UIAnimationQueue queue = MainGameScreen.Instance.tutorialToPlay;
		Assert.Equal(TutorialType.TutorialFrenzy, queue.tutorialType);
		var watch = new TutorialWatch();
		EventController.register<TutorialFinishedEvent>(watch);
		Assert.Equal("During a frenzy every swap is free, even one that makes no match.  Touch the board to go on.", MainGameScene.TutorialText());

		// The first tap moves the queue on to waiting for the power, and tapping the Frenzy button
		// moves it to waiting for the swap.
		Commands.Tap(Commands.Cell(0, 0));
		EngineLoop.RunSeconds(1);
		Assert.Equal("wait for the power", queue.getCurrentItem().description);
		Commands.Tap(Commands.ScreenPointOf("Frenzy"));
		EngineLoop.RunSeconds(1);
		Assert.Equal("wait for the swap", queue.getCurrentItem().description);
		Assert.Equal(PowerType.Frenzy, MainGameScreen.Instance.currentlyActivePower.type);

		// Outside the marked cells the board takes no swap.
		string board = Game.currentBoard.ToString();
		Commands.Swipe(0, 0, "right");
		EngineLoop.RunSeconds(1);
		Assert.Equal(board, Game.currentBoard.ToString());
		Assert.Equal("wait for the swap", queue.getCurrentItem().description);

		// The marked swap ends the queue and the game and records frenzyGroup as played for
		// profile 0; six more seconds lead back to the map.
		Commands.Swipe(4, 3, "up");
		EngineLoop.RunSeconds(2);
		Assert.Same(queue, watch.finished);
		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		Assert.Contains("frenzyGroup", PlayerPrefs.GetString("_profile0_tutorialAlreadyPlayed"));
		AssertNoErrors();
		EngineLoop.RunSeconds(6);
		Assert.Equal("MapScreen", Application.loadedLevelName);
	}

	[Fact]
	public void EveryTutorialLevelFindsTheQueueForItsPower() {
		// Levels 1 to 5 of Tutorials each start a running queue whose type matches the level's
		// first fixed power.
		for (int number = 1; number <= 5; number++) {
			Play("Tutorials", number);
			UIAnimationQueue queue = MainGameScreen.Instance.tutorialToPlay;
			Assert.True(queue != null && queue.isCurrentlyRunning(), "tutorial level " + number);
			Assert.True(queue.tutorialType.equals(MainGameScreen.currentLevel.fixedPowers[0].ToString()));
		}
		AssertNoErrors();
	}

	[Fact]
	public void TheLanguageFileChoosesTheLocaleAndMissingTextsFallBackToEnglish() {
		// The language file is read when a scene loads, so each write is followed by a load.
		File.WriteAllText(LanguageFile, "de");
		EngineLoop.LoadScene("HowToPlayTutorial");
		EngineLoop.RunSeconds(1);
		Assert.Equal("de", Localization.currentLanguage);
		Assert.StartsWith("Panel1: Tausche zwei benachbarte Edelsteine", HowToPlayScene.ShownPanel());
		Assert.Equal("Überspringen", UnityEngine.Object.FindObjectOfType<UIHowToPlayTutorial>().btnText.text);
		// A text missing in German falls back to English, and an unknown key comes back unchanged.
		Assert.Equal("Score", Localization.localize("game.ui.infopanel.score"));
		Assert.Equal("@no.such.text@", Localization.localize("@no.such.text@"));
		// Every store item's name and description has a translation, so localize returns something
		// other than the key.
		foreach (StoreItem item in SceneKit.Settings<StoreItemEditor>("StoreItems").storeItems) {
			Assert.NotEqual(item.name, Localization.localize(item.name));
			Assert.NotEqual(item.textualDescription, Localization.localize(item.textualDescription));
		}
		AssertNoErrors();

		// An unknown locale logs an error and falls back to en.
		File.WriteAllText(LanguageFile, "xx");
		EngineLoop.LoadScene("HowToPlayTutorial");
		EngineLoop.RunSeconds(1);
		Assert.Equal("en", Localization.currentLanguage);
		Assert.Contains("Error: [error] the locale 'xx' was not added to locales.json! Defaulting to 'en'", log);

		// A file saved with a line end still names its locale.
		File.WriteAllText(LanguageFile, "de\n");
		EngineLoop.LoadScene("HowToPlayTutorial");
		EngineLoop.RunSeconds(1);
		Assert.Equal("de", Localization.currentLanguage);
	}

	[Fact]
	public void TheSystemInfoAndGameStatsPostsReachTheStatsReceiver() {
		using (StatsReceiver receiver = StatsReceiver.Start(0)) {
			// The receiver's URL reaches the game through ANALYTICS_URL, set before boot so that
			// the first post goes there.
			Environment.SetEnvironmentVariable("ANALYTICS_URL", receiver.Url);
			BootUntil("HowToPlayTutorial");
			// The first row is the system info post sent during boot.
			Assert.True(receiver.WaitFor(1, TimeSpan.FromSeconds(10)));
			StatsReceiver.Row info = receiver.Rows[0];
			Assert.Equal("systeminfo_v6", info["type"]);
			Assert.StartsWith("session id\t\tdeviceModel\t", info["header"]);
			// Each post carries its header and its tab-separated message side by side, so Column
			// looks a value up by its header name.
			Assert.Equal("1", Column(info, "svnRev"));

			Play("Nile Delta", 1);
			Commands.Swipe(4, 3, "up");
			EngineLoop.RunSeconds(4);
			// Playing one level adds a start post and a win post, three rows in all.
			Assert.True(receiver.WaitFor(3, TimeSpan.FromSeconds(10)));
			StatsReceiver.Row[] games = receiver.Rows.Where(r => r["type"] == "gamestats_v6").ToArray();
			Assert.Equal(new[] { "Start", "Win" }, games.Select(r => Column(r, "game state")).OrderBy(g => g));
			StatsReceiver.Row won = games.First(r => Column(r, "game state") == "Win");
			Assert.Equal("Nile Delta-0", Column(won, "level name"));
			// Both game posts carry the session id of the system info post.
			Assert.Equal(Column(info, "session id"), Column(won, "session id"));
		}
		AssertNoErrors();
	}

	/// <summary>
	/// Finds the name's index in the tab-split header and takes the message field at the same
	/// index; an unknown name gives index -1, and the lookup throws.
	/// </summary>
	static string Column(StatsReceiver.Row row, string name) =>
		row["msg"].Split('\t')[Array.IndexOf(row["header"].Split('\t'), name)];

	[Fact]
	public void WithNoStatsServerThePostFailsQuietly() {
		int port;
		// The receiver is opened only to get a port and is closed at once, so nothing listens
		// there when the game posts.
		using (StatsReceiver closed = StatsReceiver.Start(0)) port = closed.port;
		Environment.SetEnvironmentVariable("ANALYTICS_URL", "http://127.0.0.1:" + port + "/analytics.php");
		BootUntil("HowToPlayTutorial");
		// The sleep gives the failing request wall-clock time to finish before frames run and the
		// log is checked.
		System.Threading.Thread.Sleep(200);
		EngineLoop.RunSeconds(1);
		Assert.Equal("HowToPlayTutorial", Application.loadedLevelName);
		AssertNoErrors();
	}

	[Fact]
	public void TheOlderMatchTutorialShowsThePanelsOfItsTypeInTurnThenOpensTheMap() {
		// The tutorial type is a static field, set before its scene loads.
		XLTTutorialScreen.currentType = SpecialMatchType.MatchT;
		EngineLoop.LoadScene("XLTTutorialScreen");
		EngineLoop.RunFrames(2);
		// Each Next shows the type's next panel; past the second panel, the map loads within one
		// frame.
		Assert.Equal("[panel] MatchT 1: Match five gems in a T shape.", OlderScenes.Status("XLTTutorialScreen"));
		Commands.Click("NextButton");
		Assert.StartsWith("[panel] MatchT 2: ", OlderScenes.Status("XLTTutorialScreen"));
		Commands.Click("NextButton");
		EngineLoop.RunFrames(1);
		Assert.Equal("MapScreen", Application.loadedLevelName);
		Assert.True(!ErrorsBefore("MapScreen").Any(), string.Join("\n", log));
	}

	[Fact]
	public void TheMovieScreenPlaysTheDemoLevelOnATouch() {
		EngineLoop.LoadScene("MovieScreen");
		EngineLoop.RunSeconds(1);
		Commands.Tap(new Vector2(500, 400));
		// A touch on the movie screen starts level 16 of DemoBuild and waits until it is in play.
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "MainGame" && MainGameScreen.gameState == MainGameScreen.UIGameState.Playing, 900));
		Assert.Equal(("DemoBuild", 16), (MainGameScreen.currentLevel.location, MainGameScreen.currentLevel.number));
		// In DemoBuild level 16 is open, while 0, 17 and 18 stay locked.
		Assert.Equal(new[] { true, false, true, true }, new[] { 0, 16, 17, 18 }.Select(n => LevelManager.getLevelInfo("DemoBuild", n).isLocked));
		WaitForStart();
		Do("swipe 4 3 up");
		// The summary shows 1 / 1 once the single swipe has met the goal.
		Assert.True(EngineLoop.RunUntil(() => MainGameScene.SummaryText()?.Contains("1 / 1") == true, 900));
		var texts = MainGameScreen.Instance.gameSummary.gameObject.FindChildrenByNameStart("falldown_card_").SelectMany(c => c.GetComponentsInChildren<Text>());
		// None of the summary's falling card texts may be a raw artifact or story snippet key.
		Assert.All(texts, t => Assert.DoesNotMatch(@"^(artifact|storysnippet)\.", t.text));
		AssertNoErrors();
	}
}

/*
 * Drives the game through the host's commands and checks its side systems: the swap and match
 * sounds and the music crossfade on quitting, the stored quality choice, the intro gems and the
 * ink-splash scene change, and the debug tools (FPS readout, F9 frame capture, auto-win cheat).
 * Each test begins from GameTest's fresh start and ends by asserting that nothing was logged as an
 * exception or error.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Sound, quality settings, the intro effect and the ink-splash transition, and the debug tools.</summary>
public class ExtrasTests : GameTest {
	// No three in a row; swapping (4,3) up makes a row of 4s in row 3, columns 2 to 4.
	static readonly string[] board = {
		"13131313", "24242424", "31313131", "42424242", "13141313", "24242424", "31313131", "42424242" };
	/// <summary>
	/// One marked cell in the top-left corner, well away from row 3, where the swap below makes its
	/// match.
	/// </summary>
	static readonly string[] cornerToClear = { "o.......", "........", "........", "........", "........", "........", "........", "........" };

	/// <summary>
	/// Looks a sound up by its object name, so null means it has not started yet or its object is
	/// already gone.
	/// </summary>
	static AudioSource Sound(string name) => Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.name == name);
	/// <summary>
	/// Two objects named "Music Object" exist during a crossfade, so the clip's name is what tells
	/// the game track from the map track.
	/// </summary>
	static AudioSource Music(string track) => Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.name == "Music Object" && a.clip != null && a.clip.name == track);

	[Fact]
	public void ASwapAndItsMatchPlayTheirSoundsAndQuittingCrossFadesToTheMapMusic() {
		Play(board, cornerToClear, new { gameMode = "normal", amountOfGemTypes = 4 });
		AudioSource gameMusic = Music("mus_game_niledelta");
		Assert.True(gameMusic.isPlaying);

		Commands.Swipe(4, 3, "up");
		AudioSource swap = Sound("PlaySfx: Sounds/sfx_game_gemswipe");
		Assert.True(swap.isPlaying);
		Assert.Equal("sfx_game_gemswipe", swap.clip.name);
		// The match sound only starts once the swap has played out, so the test polls for it
		// instead of checking at once.
		EngineLoop.RunUntil(() => Sound("PlaySfx: Sounds/sfx_game_match3") != null, 60);
		// The mixer's volume for "Match 3" (0.8), at the sound volume's three quarters.
		Assert.Equal(0.6f, Sound("PlaySfx: Sounds/sfx_game_match3").volume, 3);
		EngineLoop.RunSeconds(2);
		Assert.False(swap, "a finished sound's object is removed");

		Do("key Escape");
		// Pausing lowers the game music to musicVolume times the pause-menu multiplier.
		Assert.Equal(AudioManager.musicVolume * MainGameScreen.Instance.frontendProperties.MusicPauseMenuVolumeMultiplier, gameMusic.volume, 3);
		Do("click QuitButton");
		EngineLoop.RunUntil(() => Music("mus_hub_map") != null, 600);
		EngineLoop.RunSeconds(1);
		AudioSource mapMusic = Music("mus_hub_map");
		// Halfway through the crossfade, both tracks are strictly between silent and full.
		Assert.True(gameMusic.volume > 0 && gameMusic.volume < 1 && mapMusic.volume > 0 && mapMusic.volume < 1);
		EngineLoop.RunSeconds(1.5f);
		// Once the crossfade ends, the old track's object is destroyed and the map music is at
		// full musicVolume.
		Assert.False(gameMusic);
		Assert.Equal(AudioManager.musicVolume, mapMusic.volume, 3);
		Assert.True(mapMusic.isPlaying);
		AssertNoErrors();
	}

	[Theory]
	[InlineData(1, 0, true)]
	[InlineData(0, 1, false)]
	public void TheStoredQualitySettingPicksTheQualityLevelAndTheShadows(int stored, int level, bool shadows) {
		PlayerPrefs.SetInt("_quality", stored);
		Play("Nile Delta", 1);
		SceneQualitySetting quality = MainGameScreen.Instance.sceneQualitySetting;
		// The two cases show the mapping is reversed: a stored 1 gives quality level 0 with
		// shadows, and a stored 0 gives level 1 without.
		Assert.Equal(level, QualitySettings.GetQualityLevel());
		Assert.Equal(shadows, quality.shadowVolumeRenderer.gameObject.activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void TheIntroGemsTumbleAwayAndTheInkSplashCarriesTheQuitToTheMap() {
		Play("Nile Delta", 1);
		Assert.All(GameObject.FindGameObjectsWithTag("IntroGem"), g => Assert.True(g.transform.position.y < -7000));

		Do("key Escape");
		Do("click QuitButton");
		InkSplashEffect ink = GameObject.Find("InkSplash").GetComponent<InkSplashEffect>();
		Assert.True(ink.isTransitioning);
		// The background fades in and the loading text shows before the next scene loads.
		Assert.True(EngineLoop.RunUntil(() => ink.background.gameObject.FindChildByName("LoadingText").activeSelf, 150));
		Assert.Equal(1f, ink.background.color.a, 3);
		// The old scene is still loaded while the loading text shows under the fully opaque
		// background.
		Assert.Equal("MainGame", Application.loadedLevelName);

		EngineLoop.RunUntil(() => Application.loadedLevelName == "MapScreen", 300);
		Assert.True(ink, "the ink stays over the new scene while it fades out");
		EngineLoop.RunSeconds(3);
		Assert.False(ink);
		// Single throws unless exactly one effect is left, so this also checks that the scene
		// change leaves no second ink effect behind.
		Assert.False(Object.FindObjectsOfType<InkSplashEffect>().Single().isTransitioning);
		AssertNoErrors();
	}

	[Fact]
	public void TheDebugToolsCountFramesCaptureWithF9AndTheAutoWinCheatWins() {
		string folder = Path.Combine(Application.persistentDataPath, "screen-capture");
		Play("Nile Delta", 2);
		// The label drawn this frame reads 30.0 FPS, and 1000 / 30 gives the 33 ms on the
		// counter's second line.
		Assert.Contains("30.0 FPS [MainGame]", GUI.controls);
		Assert.Equal("30 fps\n33 ms", GameObject.Find("FPSCounter").GetComponent<UnityEngine.UI.Text>().text);

		Commands.Key(KeyCode.F9);
		EngineLoop.RunFrames(3);
		Commands.Key(KeyCode.F9);
		EngineLoop.RunFrames(10);
		string[] frames = Directory.GetFiles(folder);
		Assert.NotEmpty(frames);
		Assert.All(frames, f => Assert.EndsWith(".png", f));

		Do("gui Cheats");
		Do("click AutoWinButton");
		Assert.Equal(MainGameScreen.UIGameState.GameOver, MainGameScreen.gameState);
		Assert.True(MainGameScreen.Instance.gameSummary.isRunning());
		// Level infos count from zero, because Play stores number − 1, so index 2 is level 3:
		// winning level 2 opened the next one.
		Assert.False(LevelManager.getLevelInfo("Nile Delta", 2).isLocked);
		AssertNoErrors();
	}
}

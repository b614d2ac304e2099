/*
 * Drives the map scene and the older level and location screens with the typed commands a player's
 * host sends, then checks scene state, PlayerPrefs and the map's node and road objects. OpenMap
 * boots the game or runs a given start action, gets past how-to-play if it appears, names the
 * player if asked, and waits for the nodes to settle. SwitchProfile, DeleteProfile and
 * WaitForMapAgain go through the settings and profile panels. The static helpers Node, Locked,
 * Gems, RoadOpen and Panel read the current location's nodes off MapScreen.Instance, so they hold
 * only while the map is loaded. The window is captured at construction and put back on dispose,
 * since the settings test changes it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The "MapScreen" scene and the older selection scenes, reached and played the way the host does.</summary>
public class MapTests : GameTest, IDisposable {
	/// <summary>
	/// Captured when the test object is built, before any test body runs, so Dispose can put back
	/// the resolution and window mode that the settings test changes.
	/// </summary>
	readonly (int w, int h, bool full) window = (Screen.width, Screen.height, Screen.fullScreen);

	/// <summary>The window goes back as it was: it is the machine's, not the test's.</summary>
	void IDisposable.Dispose() {
		// Restores the captured size and fullscreen flag together, which also undoes the windowed
		// toggle set through the settings panel.
		Screen.SetResolution(window.w, window.h, window.full);
		// Then the base test's Dispose runs the rest of the teardown.
		Dispose();
	}

	static MapScreen Map => MapScreen.Instance;
	/// <summary>
	/// Checking both the scene name and the instance waits out the frames where the name has
	/// switched but no MapScreen instance exists yet.
	/// </summary>
	static bool MapIsUp => Application.loadedLevelName == "MapScreen" && MapScreen.Instance != null;

	/// <summary>
	/// Starts the program as the host does and goes on to the map as a player: past how-to-play
	/// the first time, the name typed when the map asks for it; then the nodes drop. A start other
	/// than the boot scene's may be given.
	/// </summary>
	void OpenMap(string name = "Alice", Action start = null) {
		// A given start replaces the boot scene; the rest of the path, how-to-play and naming, is
		// the same either way.
		if (start != null) start();
		else EngineLoop.LoadScene(Scenes.Names[0]);
		// A new profile lands on how-to-play first and a known one goes straight to the map, so
		// the wait accepts either.
		EngineLoop.RunUntil(() => Application.loadedLevelName == "HowToPlayTutorial" || MapIsUp, 900);
		if (Application.loadedLevelName == "HowToPlayTutorial") {
			// One second lets the tutorial come up before its exit button is clicked.
			EngineLoop.RunSeconds(1);
			Do("click ExitButton");
		}
		// On a timeout the whole log becomes the failure message, so a stuck start shows where it
		// stopped.
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900), string.Join("\n", log));
		EngineLoop.RunSeconds(1);
		// The name panel shows only when the map asks for a name; a profile that already has one
		// skips it.
		if (GameObject.Find("EnterYourNamePanel") != null) {
			Do("type NameInput " + name);
			Do("click ConfirmName");
		}
		// Six seconds covers the nodes dropping in, so Node and Panel read settled objects
		// afterwards.
		EngineLoop.RunSeconds(6);
	}

	/// <summary>Waits for the map to be built again after a scene change.</summary>
	/// <summary>From the map's settings, the profiles: a slot picked (and named, for a new one), the map again for it.</summary>
	void SwitchProfile(string slot, string name = null) {
		// Picking a slot makes it the current profile; closing the panel reloads the map for it,
		// which WaitForMapAgain waits through.
		Do("click SettingsButton");
		Do("click ProfilesButton");
		Do("click " + slot);
		// Typing into the slot names a new profile; with no name given, the slot is taken as it
		// already is.
		if (name != null) Do("type " + slot + " " + name);
		Do("click CloseProfilesButton");
		WaitForMapAgain();
	}

	/// <summary>
	/// Deletes a slot after the confirm question; unlike SwitchProfile it neither closes the panel
	/// nor waits for a reload, so the slots can still be found afterwards.
	/// </summary>
	void DeleteProfile(string slot) {
		Do("click SettingsButton");
		Do("click ProfilesButton");
		Do("click " + slot + "/DeleteButton");
		Do("click DeleteYes");
	}

	void WaitForMapAgain() {
		// First waits for the map to go, then for it to come back; without the first wait, the old
		// map still standing would pass the second check at once.
		EngineLoop.RunUntil(() => !MapIsUp, 900);
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900), string.Join("\n", log));
		EngineLoop.RunSeconds(6);
	}

	/// <summary>
	/// Node numbers are one-based as shown on the map: Node(1) is mapNodes[0] of the location
	/// MapScreen currently shows.
	/// </summary>
	static MapNode Node(int number) => Map.mapLocations[Map.getLocationIndex(MapScreen.currentLocation)].mapNodes[number - 1];
	static bool Locked(int number) => Node(number).getNodeBase().lockMode.activeSelf;
	/// <summary>
	/// Counts the earned gems as the number of the node's three gem objects that are active, from 0
	/// to 3.
	/// </summary>
	static int Gems(int number) => new[] { Node(number).getNodeBase().gem1, Node(number).getNodeBase().gem2, Node(number).getNodeBase().gem3 }.Count(g => g.activeSelf);
	/// <summary>
	/// How far the road's shader draws it unlocked; the tests compare it with the road's control
	/// point values, and 0 means no stretch is open.
	/// </summary>
	static float RoadOpen => Map.road.GetComponent<Renderer>().material.GetFloat("_UnlockedLength");

	/// <summary>The info panel a node shows (grown in), or null.</summary>
	static GameObject Panel(int number) => new[] { "NormalPanel", "GameSummaryPanel", "NeverPlayedPanel" }
		.Select(p => Node(number).gameObject.FindChildByName(p)).FirstOrDefault(p => p != null && p.activeInHierarchy && p.transform.localScale.x > 0.5f);

	/// <summary>Taps the first node, plays its level from the panel and wins it: back on the map.</summary>
	void PlayTheFirstNodeAndWin() {
		// On a fresh profile the first node's panel must be the never-played one before its play
		// button is tapped.
		Do("tapobj Node1");
		Assert.Equal("NeverPlayedPanel", Panel(1)?.name);
		Do("tapobj PlayButton");
		// Waits until the level is in play, not just loaded, so the swipe reaches the board.
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "MainGame" && MainGameScreen.gameState == MainGameScreen.UIGameState.Playing, 900));
		EngineLoop.RunSeconds(5);
		// This swipe wins the first Nile Delta level; the two touches get past the end screens and
		// lead back to the map.
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(4);
		Do("touch 500 400");
		Do("touch 500 400");
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900), string.Join("\n", log));
		EngineLoop.RunSeconds(6);
	}

	[Fact]
	public void ANodePlayedFromItsPanelOpensTheNextNodeAndTheRoadToIt() {
		OpenMap();
		Assert.Equal("Nile Delta", MapScreen.currentLocation);
		// On a fresh profile only node 1 is open and no road is drawn.
		Assert.Equal((false, true, true, true), (Locked(1), Locked(2), Locked(3), Locked(4)));
		Assert.Equal(0, RoadOpen);

		PlayTheFirstNodeAndWin();
		Assert.Equal("Nile Delta", MapScreen.currentLocation);
		Assert.Equal(3, Gems(1));
		Assert.Equal((false, true, true), (Locked(2), Locked(3), Locked(4)));
		Assert.True(RoadOpen > 0);
		// After the first win the road is unlocked exactly up to control point 1.
		Assert.Equal(Map.road.getControlPointU(1), RoadOpen);
		// A touch on the map before the nodes are tapped.
		Do("touch 500 400");

		Do("tapobj Node2");
		Assert.Equal("NeverPlayedPanel", Panel(2)?.name);
		// A locked node only shakes; the map points at the open one.
		Do("tapobj Node3");
		// The shaken node opens no panel, and node 2's panel stays up.
		Assert.Null(Panel(3));
		Assert.Equal("NeverPlayedPanel", Panel(2)?.name);
		AssertNoErrors();
	}

	[Fact]
	public void AfterALaterWinTheNodeShowsItsSummaryAndNextLevelDrawsTheRoadToTheHeldNode() {
		OpenMap();
		PlayTheFirstNodeAndWin();
		Do("touch 500 400");
		// Loads level 2 of Nile Delta with the test board below; the same swipe as on level 1
		// clears row 3 and wins.
		Play(board, row3ToClear, new { gameMode = "normal", amountOfGemTypes = 4 }, "Nile Delta", 2);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(4);
		Do("touch 500 400");
		Do("touch 500 400");
		WaitForMapAgain();

		Assert.Equal("GameSummaryPanel", Panel(2)?.name);
		Assert.False(Locked(3));
		// Node 3 is open but its number stays hidden, and the road stops at control point 1, until
		// NextLevelButton moves on to it; then the road reaches control point 2 and node 3 opens
		// its panel.
		Assert.False(Node(3).getNodeBase().levelNumberText.gameObject.activeSelf);
		Assert.Equal(Map.road.getControlPointU(1), RoadOpen);
		Do("tapobj NextLevelButton");
		EngineLoop.RunSeconds(2);
		Assert.Equal(Map.road.getControlPointU(2), RoadOpen);
		Assert.True(Node(3).getNodeBase().levelNumberText.gameObject.activeSelf);
		Assert.Equal("NeverPlayedPanel", Panel(3)?.name);
		AssertNoErrors();
	}

	[Fact]
	public void ALocationOpensAfterEnoughPlayedLevelsAndEachProfileKeepsItsLastOne() {
		OpenMap();
		Do("click LocationsButton");
		Do("tapobj LagunaVenetaScroll");
		// Tapping a locked location's scroll only logs and keeps the current location.
		Assert.Contains("Log: This location is locked!", log);
		Assert.Equal("Nile Delta", MapScreen.currentLocation);

		// Four levels played open Laguna Veneta (it opens after four); its tutorial takes the player there.
		Do("click SettingsButton");
		Do("click CheatUnlock5Levels");
		// The cheat reloads the map, so the wait comes before the new-location panel can be found.
		WaitForMapAgain();
		Assert.NotNull(GameObject.Find("NewLocationPanel"));
		Do("touch 500 400");
		EngineLoop.RunSeconds(6);
		Assert.Equal("Laguna Veneta", MapScreen.currentLocation);
		Assert.Equal((false, true), (Locked(1), Locked(2)));
		// The move to the new location is saved under profile 0's own key.
		Assert.Equal("Laguna Veneta", PlayerPrefs.GetString("_profile0_lastLocation"));

		// Dark Forest is still locked, so its scroll leaves the location unchanged, while the open
		// scrolls switch between Nile Delta and Laguna Veneta.
		Do("tapobj DarkForestScroll");
		Assert.Equal("Laguna Veneta", MapScreen.currentLocation);
		Do("tapobj NileDeltaScroll");
		EngineLoop.RunSeconds(6);
		Assert.Equal("Nile Delta", MapScreen.currentLocation);
		Do("tapobj LagunaVenetaScroll");
		EngineLoop.RunSeconds(6);

		// After a restart the map opens on the last location visited, and the new-location panel
		// does not show a second time.
		Restart();
		OpenMap();
		Assert.Equal("Laguna Veneta", MapScreen.currentLocation);
		Assert.Null(GameObject.Find("NewLocationPanel"));
		AssertNoErrors();
	}

	[Fact]
	public void EachProfileHasItsOwnNameAndProgressAndADeletedOneLosesIt() {
		OpenMap("Alice");
		PlayTheFirstNodeAndWin();
		Do("touch 500 400");

		// Slot 1 is empty, so it is named here; the map then shows its own fresh progress and asks
		// for no name.
		SwitchProfile("slot1", "Bob");
		Assert.Equal(1, Profiles.currentActiveProfileIndex);
		Assert.Equal("Bob", Profiles.getCurrentProfileName());
		Assert.Null(GameObject.Find("EnterYourNamePanel"));
		Assert.Equal((false, true), (Locked(1), Locked(2)));
		Assert.Equal(0, Gems(1));

		// Back on slot 0 the first win is still there: three gems on node 1 and node 2 open.
		SwitchProfile("slot0");
		Assert.Equal("Alice", Profiles.getCurrentProfileName());
		Assert.Equal((3, false), (Gems(1), Locked(2)));

		DeleteProfile("slot1");
		// The checks after Reload go by the prefs as saved.
		PlayerPrefs.Reload();
		// Only slot 0's name is left in the stored profile list, and only slot 0's level data
		// remains.
		Assert.Equal("Alice@;@@;@@;@@;@@;@", PlayerPrefs.GetString("_profiles"));
		Assert.False(PlayerPrefs.HasKey("_profile1_levelInfo"));
		Assert.True(PlayerPrefs.HasKey("_profile0_levelInfo"));
		// The deleted slot's name field is emptied on screen as well.
		Assert.Equal("", GameObject.Find("slot1").GetComponent<UIProfileSlot>().inputField.text);
		AssertNoErrors();
	}

	[Fact]
	public void DeletingAnotherProfileTakesItsSpecialGemsAndLeavesThoseOfThePlayerInPlay() {
		OpenMap("Alice");
		// Alice unlocks one special gem and Bob another, each while their own profile is current.
		SpecialGemUnlockingSystem.unlock(GemType.PowerGemMatch4Type4);
		SwitchProfile("slot1", "Bob");
		SpecialGemUnlockingSystem.unlock(GemType.PowerGemMatch5);

		SwitchProfile("slot0");
		DeleteProfile("slot1");
		// Deleting Bob leaves Alice's unlock in place and drops Bob's stored flag.
		Assert.False(SpecialGemUnlockingSystem.isLocked(GemType.PowerGemMatch4Type4));
		Assert.NotEqual(1, PlayerPrefs.GetInt("_profile1_" + GemType.PowerGemMatch5, 0));
		AssertNoErrors();
	}

	[Fact]
	public void SettingsChangedOnTheMapAreKeptAfterARestart() {
		OpenMap();
		Do("click SettingsButton");
		// Each control is changed once: music off, sound slider dragged, a resolution picked, the
		// high-quality setting off, windowed mode.
		Do("click MusicButton");
		Do("dragobj SoundSlider 412 420");
		Do("pick ResolutionPicker 1280x720");
		Do("click PerformanceToggle");
		Do("click WindowModeToggle");
		Do("click CloseSettingsButton");
		// The resolution and window mode apply as soon as the settings close, before any restart.
		Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

		Restart();
		OpenMap();
		Assert.False(AudioManager.musicEnabled, string.Join("\n", log));
		Assert.True(AudioManager.soundsEnabled);
		Assert.Equal(0.5f, AudioManager.soundVolume, 2);
		Assert.Equal(0.125f, Map.audioSource.volume, 3);
		Assert.False(SceneQualitySetting.isHighQualitySetting());
		// The default of 1 for the fullscreen key makes a missing key fail the check, not pass it.
		Assert.Equal((0, 1280, 720), (PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1), PlayerPrefs.GetInt("sw"), PlayerPrefs.GetInt("sh")));
		Do("click SettingsButton");
		// The reopened panel shows the saved values on its own controls.
		UISettingsPanel settings = Map.settingsPanel.GetComponent<UISettingsPanel>();
		Assert.False(settings.musicButton.FindChildByName("ON").activeSelf);
		Assert.Equal(0.5f, settings.sliderSound.sliderFull.fillAmount, 2);
		Assert.Equal(0f, settings.performanceToggle.sliderFull.fillAmount);
		Assert.Equal((false, 0f), (Screen.fullScreen, settings.windowModeToggle.sliderFull.fillAmount));
		Assert.False(settings.resolutionPicker.interactable);
		AssertNoErrors();
	}

	// No three in a row; swapping (4,3) up makes a row of 4s in row 3, columns 2 to 4, the tiles to clear.
	static readonly string[] board = {
		"13131313", "24242424", "31313131", "42424242", "13141313", "24242424", "31313131", "42424242" };
	static readonly string[] row3ToClear = { "........", "........", "........", "..ooo...", "........", "........", "........", "........" };

	[Fact]
	public void TheCardPileOpensTheCollectionWithTheNewCardMarkedAndItsTutorialOnce() {
		// A won fourth Nile Delta level completes the location's artifact: its card is new.
		Play(board, row3ToClear, new { gameMode = "normal", amountOfGemTypes = 4 }, "Nile Delta", 4);
		Do("swipe 4 3 up");
		EngineLoop.RunSeconds(4);
		Do("touch 500 400");
		Do("touch 500 400");
		Assert.True(EngineLoop.RunUntil(() => MapIsUp, 900), string.Join("\n", log));
		// A fresh profile asks for a name on the way back to the map, so the name is typed here
		// rather than through OpenMap.
		EngineLoop.RunSeconds(1);
		Do("type NameInput Alice");
		Do("click ConfirmName");
		EngineLoop.RunSeconds(6);
		// The card pile flags new items before it is opened.
		Assert.True(Map.cardCarousel.newItemsAvailable.activeSelf);

		Do("tapobj LastUnlockedCard");
		UICardCollection cards = Map.cardCarousel;
		Assert.True(cards.isCurrentlyActive);
		Assert.NotNull(GameObject.Find("CardTutorialPanel"));
		// Opening the collection marks its tutorial as seen for profile 0, which is why it does
		// not show at the second opening.
		Assert.Equal(1, PlayerPrefs.GetInt("_profile0_cardCollectionTut"));
		GameObject[] shown = cards.gameObject.FindChildrenByNameStart("card");
		// One card is shown for each artifact, including those of other locations.
		Assert.Equal(CollectionSystem.getListOfArtifacts(cards.artifactMappings).Length, shown.Length);
		Assert.Subset(shown.Select(c => c.GetComponent<CardInfoData>().location).ToHashSet(), new System.Collections.Generic.HashSet<string> { "cairo", "granada" });
		GameObject nile = shown.Single(c => c.GetComponent<CardInfoData>().location == "niledelta");
		Assert.False(nile.GetComponent<CardInfoData>().isLocked);
		// The won level gave one piece of Nile Delta's card, the card counts as unlocked, and it
		// carries the new mark.
		Assert.Equal(1, nile.GetComponent<CardInfoData>().numUnlockedPieces);
		Assert.True(nile.FindChildByName("NewItem").activeSelf);
		// No card is left pending once the collection has shown them.
		Assert.Empty(UICardCollection.isCardPending);

		Do("click CardTutorialOk");
		Assert.Null(GameObject.Find("CardTutorialPanel"));
		// The front card's z is read before the drag; a drag to the left must push it back.
		float front = shown[0].transform.localPosition.z;
		Do("drag 600 400 500 400");
		Assert.True(shown[0].transform.localPosition.z > front);
		Do("click CloseCardsButton");
		Assert.False(cards.isCurrentlyActive);
		// Closing hides every card.
		Assert.Empty(cards.gameObject.FindChildrenByNameStart("card").Where(c => c.activeInHierarchy));

		Do("tapobj LastUnlockedCard");
		Assert.True(cards.isCurrentlyActive);
		Assert.Null(GameObject.Find("CardTutorialPanel"));
		// Once seen, the card loses its new mark, and the tutorial does not show again.
		Assert.False(cards.gameObject.FindChildrenByNameStart("card").Single(c => c.GetComponent<CardInfoData>().location == "niledelta").FindChildByName("NewItem").activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void EscapeAsksBeforeLeavingAndTheCheatsAreButtonsOfTheSettings() {
		OpenMap();
		// Escape opens the exit question and Stay closes it; Escape twice opens and closes it
		// again, and nothing quits.
		Do("key Escape");
		Assert.True(Map.wantToExitPanel.activeSelf);
		Do("click StayButton");
		Assert.False(Map.wantToExitPanel.activeSelf);
		Do("key Escape");
		Do("key Escape");
		Assert.False(Map.wantToExitPanel.activeSelf);
		Assert.DoesNotContain("Log: [quit]", log);

		Do("click SettingsButton");
		Do("click CheatUnlockAllLocations");
		WaitForMapAgain();
		// The cheat unlocks every level of every location, and the map reloads to show it.
		Assert.True(LevelManager.getLocations().All(loc => LevelManager.getLevelInfosByLocation(loc).All(l => !l.isLocked)));
		Do("key Escape");
		// Only the exit panel's own button quits, which the log records.
		Do("click ExitButton");
		Assert.Contains("Log: [quit]", log);
		AssertNoErrors();
	}

	[Fact]
	public void TheOlderLevelAndLocationScreensStartByNameAndLeadOn() {
		// The older level select opens on the first of the location's four levels.
		OlderScenes.SelectLocation("Nile Delta");
		EngineLoop.RunSeconds(2);
		LevelSelectScreen screen = UnityEngine.Object.FindObjectOfType<LevelSelectScreen>();
		Assert.Equal("1 / 4", screen.levelText.text);
		Do("drag 600 400 560 400");
		Assert.Equal("2 / 4", screen.levelText.text);
		// Level 2 is still locked: its play button is greyed, and clicking it leaves the scene as
		// it is.
		Assert.Equal(new Color(0.4f, 0.4f, 0.4f), screen.playButton.GetComponent<Image>().color);
		Do("click PlayButton");
		Assert.Equal("LevelSelectScreen", Application.loadedLevelName);
		Do("drag 560 400 600 400");
		Assert.Equal("1 / 4", screen.levelText.text);
		Do("click PlayButton");
		EngineLoop.RunSeconds(2);
		Assert.Equal("MainGame", Application.loadedLevelName);
		// The level shown as "1 / 4" is number 0 in the level data.
		Assert.Equal(("Nile Delta", 0), (MainGameScreen.currentLevel.location, MainGameScreen.currentLevel.number));

		EngineLoop.LoadScene("LocationSelectionScreen");
		EngineLoop.RunSeconds(1);
		// The location screen shows its location unlocked, and its back button leads to the map.
		Assert.False(UnityEngine.Object.FindObjectOfType<UIMapLocation>().GetLocked());
		Do("click BackButton");
		Assert.Equal("MapScreen", Application.loadedLevelName);
	}

	[Fact]
	public void EachOpenButtonOfTheLocationScreenOpensTheMapOnItsLocationWhereALevelIsPlayed() {
		// Each pass restarts, so a fresh profile comes through the location screen's button to the
		// map.
		foreach ((string button, string location) in new[] { ("Location1", "Cairo"), ("Location2", "Granada") }) {
			Restart();
			OpenMap(start: () => {
				EngineLoop.LoadScene("LocationSelectionScreen");
				EngineLoop.RunSeconds(1);
				Do("click " + button);
			});
			Assert.Equal(location, MapScreen.currentLocation);
			Assert.Equal((false, true), (Locked(1), Locked(2)));
			Do("tapobj Node1");
			// A missing text shows as its raw key, so the status must hold no info-panel key.
			Assert.DoesNotContain("game.ui.infopanel.", MapScene.Status());
			Do("tapobj PlayButton");
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "MainGame" && MainGameScreen.gameState == MainGameScreen.UIGameState.Playing, 900));
			Assert.Equal(location, MainGameScreen.currentLevel.location);
		}
		AssertNoErrors();
	}
}

// Builds the older scenes whose names the game no longer loads (LevelSelectScreen,
// LocationSelectionScreen, XLTTutorialScreen, MovieScreen), so they can be started by name.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class OlderScenes {
	public static void Build(string name) {
		switch (name) {
			case "LevelSelectScreen": BuildLevelSelect(); break;
			case "LocationSelectionScreen": BuildLocationSelection(); break;
			case "XLTTutorialScreen": BuildXLTTutorial(); break;
			case "MovieScreen": BuildMovieScreen(); break;
			default: Debug.LogError("[host] " + name + " is not built yet"); break;
		}
	}

	/// <summary>What the older scene shows, as the renderer's stand-in ("" when nothing to say).</summary>
	public static string Status(string name) {
		switch (name) {
			case "LevelSelectScreen": return LevelSelectStatus();
			case "LocationSelectionScreen": return LocationSelectionStatus();
			case "XLTTutorialScreen": return XLTTutorialStatus();
			default: return "";
		}
	}

	// ------------------------------------------------------------------ LevelSelectScreen

	/// <summary>
	/// Picks a location the way the location selection screen does and opens the level selection
	/// with it.
	/// </summary>
	public static void SelectLocation(string location) {
		LevelSelectScreen.currentLocation = MapScreen.currentLocation = location;
		EngineLoop.LoadScene("LevelSelectScreen");
	}

	/// <summary>
	/// LevelSelectScreen: the cover flow of level cards (copies of a card template: background,
	/// two-digit number, stars, time, lock frame), the level count text, the play, cheat and back
	/// buttons, the fader and the loading icon. Touches reach the screen through Match3Input.
	/// </summary>
	static void BuildLevelSelect() {
		Common.Camera(new Vector3(0, 0, -1000), 384);
		Common.EventSystem();

		GameObject root = Obj("LevelSelectScreen", null, typeof(Canvas));
		LevelSelectScreen screen = root.AddComponent<LevelSelectScreen>();
		Match3Touchable touchable = root.AddComponent<Match3Touchable>();
		root.AddComponent<Match3Input>().m_DefaultHandler = touchable;
		screen.gamePlayProperties = Settings<GamePlayProperties>("GamePlayProperties");
		screen.background = root.Child("Background", typeof(Image)).GetComponent<Image>();
		screen.levelText = root.Label("LevelText");
		screen.levelCardPrefab = LevelCard(root.Child("Cards"));

		screen.playButton = root.Button("PlayButton", () => screen.onPlayButtonClick(0)).gameObject.AddComponent<UIPlayButton>();
		root.Button("CheatButton", () => screen.onPlayButtonClick(999)).gameObject.AddComponent<UIPlayButton>();
		root.Button("BackButton", screen.onBackButtonClick).gameObject.AddComponent<UIBackButton>();
		root.Child("UIIconLoading").AddComponent<UIIconLoading>().gameObject.SetActive(false);
		screen.fader = Fader(root);
	}

	static UILevelCard LevelCard(GameObject parent) {
		GameObject go = parent.Child("LevelCard", typeof(Canvas));
		UILevelCard card = go.AddComponent<UILevelCard>();
		card.card = go.Child("Card", typeof(Image)).GetComponent<Image>();
		card.timeText = go.Label("Time");
		go.Child("Locked_Frame");
		GameObject number = go.Child("LevelNumber");
		card.levelNumber = number.AddComponent<UILevelNumber>();
		card.levelNumber.imageFor0X = number.Child("Digit0X", typeof(Image)).GetComponent<Image>();
		card.levelNumber.imageForX0 = number.Child("DigitX0", typeof(Image)).GetComponent<Image>();
		card.levelNumber.numbers = Enumerable.Range(0, 10).Select(i => Resources.Load<Sprite>("UI/levelselection/numbers/" + i)).ToArray();
		GameObject stars = go.Child("Stars");
		card.levelStars = stars.AddComponent<UIStars>();
		for (int i = 1; i <= 3; i++) {
			GameObject star = stars.Child("Star" + i);
			star.Child("Star_Full");
			star.Child("Star_Empty");
		}
		go.SetActive(false);
		return card;
	}

	static UIFader Fader(GameObject parent) {
		UIFader fader = parent.Child("Fader").AddComponent<UIFader>();
		fader.m_Background = fader.gameObject.Child("Background", typeof(Image));
		fader.m_Logo = fader.gameObject.Child("Logo", typeof(Image));
		return fader;
	}

	static string LevelSelectStatus() {
		LevelSelectScreen screen = Object.FindObjectOfType<LevelSelectScreen>();
		if (screen == null) return "";
		GameObject front = screen.levelCardPrefab.transform.parent.gameObject.FindChildrenByNameStart("Level ")
			.Where(c => c.activeInHierarchy).OrderBy(c => c.transform.localPosition.z).FirstOrDefault();
		string card = front == null ? "" : "  front card: " + front.name + (front.FindChildByName("Locked_Frame").activeSelf ? " (locked)" : "")
			+ " " + front.FindChildByName("Time").GetComponent<Text>().text;
		return "[levels] " + LevelSelectScreen.currentLocation + " " + screen.levelText.text + card
			+ (screen.playButton.GetComponent<Image>().color.r < 0.5f ? "  play disabled" : "");
	}

	// ------------------------------------------------------------------ LocationSelectionScreen

	/// <summary>
	/// LocationSelectionScreen: a button per location the screen names (each a UIMapLocation with
	/// its unlocked and locked banners, markers and finished mark), the back button and the fader.
	/// The screen names two locations and a blank, and looks each button's location up, so it has
	/// two buttons.
	/// </summary>
	static void BuildLocationSelection() {
		Common.Camera(new Vector3(0, 0, -1000), 384);
		Common.EventSystem();

		GameObject root = Obj("LocationSelectionScreen", null, typeof(Canvas));
		LocationSelectionScreen screen = root.AddComponent<LocationSelectionScreen>();
		screen.gamePlayProperties = Settings<GamePlayProperties>("GamePlayProperties");
		screen.m_Buttons = new GameObject[2];
		for (int i = 0; i < screen.m_Buttons.Length; i++) {
			int index = i;
			GameObject button = root.Button("Location" + (i + 1), () => screen.OnSelectButton(index)).gameObject;
			UIMapLocation location = button.AddComponent<UIMapLocation>();
			location.m_LocationMarker = button.Child("LocationMarker");
			location.m_LockedMarker = button.Child("LockedMarker");
			button.Child("Unlocked").Child("BannerText");
			button.Child("Locked").Child("BannerText");
			button.Child("finished");
			screen.m_Buttons[i] = button;
		}
		screen.m_BackButton = root.Button("BackButton", screen.OnBackButton).gameObject;
		screen.m_BackButton.AddComponent<UIBackButton>();
		screen.m_Fader = Fader(root);
	}

	static string LocationSelectionStatus() {
		LocationSelectionScreen screen = Object.FindObjectOfType<LocationSelectionScreen>();
		if (screen == null) return "";
		return "[locations] " + string.Join("  ", screen.m_Buttons.Select((b, i) => b.name + " " + LocationSelectionScreen.locationNames[i]
			+ (b.GetComponent<UIMapLocation>().GetLocked() ? " locked" : " open") + (b.FindChildByName("finished").activeSelf ? " finished" : "")));
	}

	// ------------------------------------------------------------------ XLTTutorialScreen

	/// <summary>
	/// XLTTutorialScreen: for each special match (L, T, X) its panels, each with a text and a
	/// "NextButton"; the screen shows the panels of XLTTutorialScreen.currentType.
	/// </summary>
	static void BuildXLTTutorial() {
		Common.Camera(new Vector3(0, 0, -10), 384);
		Common.EventSystem();
		Obj("Localization").AddComponent<Localization>().localesJSON = Resources.Load<TextAsset>("locales");
		GameObject root = Obj("XLTTutorialScreen", null, typeof(Canvas));
		XLTTutorialScreen screen = root.AddComponent<XLTTutorialScreen>();
		var types = new[] { SpecialMatchType.MatchL, SpecialMatchType.MatchT, SpecialMatchType.MatchX };
		screen.tutorials = types.Select(type => new XLTTutorialScreen.MatchTutorial {
			type = type,
			panels = Enumerable.Range(1, 2).Select(n => {
				GameObject panel = root.Child(type + " " + n);
				panel.Label("Text", "@xlt." + type.ToString().ToLower() + "." + n + "@");
				panel.Button("NextButton", screen.onNextButtonClick).gameObject.Label("Label", "@howtoplay.next@");
				return panel;
			}).ToArray(),
		}).ToArray();
	}

	static string XLTTutorialStatus() {
		XLTTutorialScreen screen = Object.FindObjectOfType<XLTTutorialScreen>();
		GameObject shown = screen == null ? null : screen.tutorials.SelectMany(t => t.panels).FirstOrDefault(p => p.activeInHierarchy);
		return shown == null ? "" : "[panel] " + shown.name + ": " + shown.GetComponentInChildren<Text>().text;
	}

	// ------------------------------------------------------------------ MovieScreen

	/// <summary>MovieScreen with the PlayVideo that starts the demo level on a touch, and its text.</summary>
	static void BuildMovieScreen() {
		Common.Camera(new Vector3(0, 0, -10), 384);
		Common.EventSystem();
		Obj("Localization").AddComponent<Localization>().localesJSON = Resources.Load<TextAsset>("locales");
		GameObject root = Obj("MovieScreen", null, typeof(Canvas));
		MovieScreen screen = root.AddComponent<MovieScreen>();
		screen.gamePlayProperties = Settings<GamePlayProperties>("GamePlayProperties");
		PlayVideo video = root.AddComponent<PlayVideo>();
		video.m_movieScreen = screen;
		video.m_UIText = root.Label("TouchText", "@movie.touch@").gameObject;
	}
}

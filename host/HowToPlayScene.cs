// Builds the "HowToPlayTutorial" scene: UIHowToPlayTutorial with its title, the panels it
// cross-fades (each with a text and a "NextButton"), the exit button, the music source, and the
// queue that fades the first panel in and then shows the exit button.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class HowToPlayScene {
	public const int Panels = 4;

	public static void Build() {
		Common.Camera(new Vector3(0, 0, -10), 384);
		Common.EventSystem();
		Common.Audio();
		Obj("Localization").AddComponent<Localization>().localesJSON = Resources.Load<TextAsset>("locales");

		GameObject root = Obj("HowToPlayTutorial", null, typeof(Canvas));
		UIHowToPlayTutorial tutorial = root.AddComponent<UIHowToPlayTutorial>();
		tutorial.descriptionText = root.Label("Title", "@howtoplay.title@");

		tutorial.panels = new CanvasGroup[Panels];
		for (int i = 0; i < Panels; i++) {
			GameObject panel = root.Child("Panel" + (i + 1), typeof(CanvasGroup));
			panel.GetComponent<CanvasGroup>().alpha = 0;
			panel.Label("Text", "@howtoplay.panel" + (i + 1) + "@");
			panel.Button("NextButton", tutorial.onButtonPressed).gameObject.Label("Label", "@howtoplay.next@");
			tutorial.panels[i] = panel.GetComponent<CanvasGroup>();
		}

		tutorial.btnExit = root.Button("ExitButton", tutorial.onExitButtonPressed);
		tutorial.btnText = tutorial.btnExit.gameObject.Label("Label", "@howtoplay.exit@");
		tutorial.btnExit.gameObject.SetActive(false);

		tutorial.audioSource = Obj("TutorialMusic", null, typeof(AudioSource)).GetComponent<AudioSource>();

		UIAnimationQueue queue = root.Child("IntroQueue").AddComponent<UIAnimationQueue>();
		queue.tutorialType = TutorialType.IntroAnimation;
		queue.animationItems = new[] {
			new AnimationQueueItem { type = AnimationItemType.Fade, description = "first panel fades in", imageFadeType = FadeType.FadeIn,
				imagesForFading = new[] { tutorial.panels[0].gameObject }, slideTime = 0.5f },
			new AnimationQueueItem { type = AnimationItemType.EnableGameObject, description = "exit button shows",
				enablingGameObject = new[] { tutorial.btnExit.gameObject } },
		};
		tutorial.animationQueue = queue;
	}

	/// <summary>The panel in front (the most opaque) with its text and buttons, as the player sees it.</summary>
	public static string ShownPanel() {
		UIHowToPlayTutorial tutorial = Object.FindObjectOfType<UIHowToPlayTutorial>();
		if (tutorial == null) return null;
		CanvasGroup shown = tutorial.panels.OrderByDescending(p => p.alpha).First();
		if (shown.alpha < 0.5f) return null;
		string buttons = string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => "[" + b.name + "]"));
		return shown.name + ": " + shown.GetComponentInChildren<Text>().text + "  " + buttons;
	}
}

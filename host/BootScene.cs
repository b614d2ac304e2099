// Builds the boot scene ("StartScreen"): StartScreen with its splash image, revision text and the
// video canvases (an IntroMoviePlayer on each), SaveFileConversionTool, Localization.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class BootScene {
	public static void Build() {
		Common.Camera(new Vector3(0, 0, -10), 384);
		Common.EventSystem();

		Obj("SaveFileConversionTool").AddComponent<SaveFileConversionTool>();
		Obj("Localization").AddComponent<Localization>().localesJSON = Resources.Load<TextAsset>("locales");

		GameObject root = Obj("StartScreen");
		StartScreen start = root.Add<StartScreen>();
		start.storeItemsCached = Settings<StoreItemEditor>("StoreItems");
		start.shadersToWarmUp = new ShaderVariantCollection { name = "ShadersHQ" };
		start.shadersToWarmUpLQ = new ShaderVariantCollection { name = "ShadersLQ" };
		start.splashImage.sprite = Resources.Load<Sprite>("UI/splash/logo");
		MovieCanvas(start.videoCanvasWindows, start);
		MovieCanvas(start.videoCanvasOSX, start);
	}

	/// <summary>
	/// A video canvas (inactive until the splashes are over): the movie on a mesh with its sound,
	/// and the logo shown once the movie has ended.
	/// </summary>
	static void MovieCanvas(GameObject canvas, StartScreen start) {
		canvas.AddComponent<Canvas>();
		GameObject after = canvas.Child("AfterMovie", typeof(Image));
		after.SetActive(false);
		GameObject screen = canvas.Child("Movie", typeof(MeshRenderer), typeof(AudioSource));
		screen.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		IntroMoviePlayer player = screen.AddComponent<IntroMoviePlayer>();
		player.movie = new MovieTexture { name = "intro", duration = 5f };
		player.objectToEnableAfterMovieCompletion = after;
		player.startScreenAfterMovieCompletion = start;
		canvas.SetActive(false);
	}

	/// <summary>What the boot scene shows: a splash file, the movie while it plays, the logo, the revision text.</summary>
	public static string Status() {
		StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();
		if (start == null) return "";
		IntroMoviePlayer player = UnityEngine.Object.FindObjectOfType<IntroMoviePlayer>();
		Sprite sprite = start.splashImage.sprite;
		string shown = player != null && player.movie.isPlaying ? "movie " + player.movie.name + " playing"
			: sprite != null && sprite.texture != null && sprite.texture.name != "" ? "splash " + sprite.texture.name : "logo";
		return "[boot] " + shown + (start.revNumberText.gameObject.activeSelf ? "  " + start.revNumberText.text : "");
	}

	static StatsReceiver receiver;

	/// <summary>
	/// Starts the stats receiver on 127.0.0.1 at the port STATS_RECEIVER names (0, the default
	/// unless ANALYTICS_URL is set, for any free one), points ANALYTICS_URL at it unless already
	/// set, and prints each row it receives.
	/// </summary>
	public static void StartStatsReceiverIfAsked() {
		string port = Environment.GetEnvironmentVariable("STATS_RECEIVER")
			?? (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ANALYTICS_URL")) ? "0" : null);
		if (string.IsNullOrEmpty(port) || receiver != null) return;
		receiver = StatsReceiver.Start(int.Parse(port));
		receiver.Received += row => Console.WriteLine("[stats] " + row);
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ANALYTICS_URL")))
			Environment.SetEnvironmentVariable("ANALYTICS_URL", receiver.Url);
		Console.WriteLine("[stats] receiver listening on " + receiver.Url);
	}
}

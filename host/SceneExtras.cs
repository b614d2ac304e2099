// The objects several scenes carry beside their main screen: quality settings, the debug
// overlays and tools, and the main game's intro gems.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using static SceneKit;

public static class SceneExtras {
	/// <summary>How many gems lie on the board while it comes in, tumbling away when play starts.</summary>
	const int IntroGemCount = 8;

	public static void Build(string scene) {
		if (scene == "MainGame") MainGame();
		DebugTools(Quality());
	}

	/// <summary>
	/// The main game's quality setting, which the screen holds, its intro gems, and the cheat panel
	/// with the auto-win button that the toggle overlay shows.
	/// </summary>
	static void MainGame() {
		MainGameScreen screen = UnityEngine.Object.FindObjectOfType<MainGameScreen>();
		screen.sceneQualitySetting = Obj("SceneQuality").AddComponent<SceneQualitySetting>();

		GameObject gems = Obj("IntroGems");
		for (int i = 0; i < IntroGemCount; i++) {
			GameObject gem = gems.Child("IntroGem" + (i + 1), typeof(MeshRenderer));
			gem.tag = "IntroGem";
			gem.transform.position = screen.board.transform.position + new Vector3((i - IntroGemCount / 2f) * 90f, 0, -100);
		}

		GameObject cheats = Obj("Cheats", null, typeof(Canvas));
		cheats.Button("AutoWinButton", screen.debugAutoWin);
		cheats.SetActive(false);
		Obj("RuntimeToggles").AddComponent<RuntimeToggleGUI>().items = new[] { cheats };
	}

	/// <summary>Each quality setting of the scene switches a shadow-volume renderer; they are returned.</summary>
	static GameObject[] Quality() {
		foreach (SceneQualitySetting quality in UnityEngine.Object.FindObjectsOfType<SceneQualitySetting>()) {
			if (quality.shadowVolumeRenderer == null) {
				quality.shadowVolumeRenderer = Obj("ShadowVolumeRenderer").AddComponent<ShadowVolumeRenderer>();
			}
		}
		return UnityEngine.Object.FindObjectsOfType<SceneQualitySetting>().Select(q => q.shadowVolumeRenderer.gameObject).Distinct().ToArray();
	}

	/// <summary>
	/// The FPS overlay (the shadow renderers as its toggle items), the FPS label and, on the main
	/// camera, the frame capture (F9). CAPTURE_DIRECTORY names the capture folder, else
	/// screen-capture under the saved-data folder.
	/// </summary>
	static void DebugTools(GameObject[] toggleItems) {
		GameObject tools = Obj("DebugTools");
		tools.AddComponent<HUDFPS>().toggleItems = toggleItems;
		tools.Label("FPSCounter").gameObject.AddComponent<FPSCounter>();

		Camera cam = Camera.main;
		if (cam != null) {
			CaptureCam capture = cam.gameObject.AddComponent<CaptureCam>();
			capture.directory = Environment.GetEnvironmentVariable("CAPTURE_DIRECTORY") is string dir && dir != ""
				? dir : Path.Combine(Application.persistentDataPath, "screen-capture");
			capture.captureWidth = Screen.width;
			capture.captureHeight = Screen.height;
		}
	}
}

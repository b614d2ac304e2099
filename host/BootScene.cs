// Builds the boot scene: StartScreen, SaveFileConversionTool, Localization, IntroMoviePlayer.
using UnityEngine;
using static SceneKit;

public static class BootScene {
	public static void Build() {
		Debug.LogError("[host] BootScene is not built yet");
	}
}

// Builds the older scenes whose names the game no longer loads (LevelSelectScreen,
// LocationSelectionScreen, XLTTutorialScreen, MovieScreen), so they can be started by name.
using UnityEngine;
using static SceneKit;

public static class OlderScenes {
	public static void Build(string name) {
		Debug.LogError("[host] " + name + " is not built yet");
	}
}

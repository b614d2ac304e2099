// Builds the "HowToPlayTutorial" scene.
using UnityEngine;
using static SceneKit;

public static class HowToPlayScene {
	public static void Build() {
		Debug.LogError("[host] HowToPlayScene is not built yet");
	}
}

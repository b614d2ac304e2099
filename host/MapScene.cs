// Builds the "MapScreen" scene.
using UnityEngine;
using static SceneKit;

public static class MapScene {
	public static void Build() {
		Debug.LogError("[host] MapScene is not built yet");
	}
}

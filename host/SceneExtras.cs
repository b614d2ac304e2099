// The objects several scenes carry beside their main screen: quality settings, the debug
// overlays and tools.
using UnityEngine;
using static SceneKit;

public static class SceneExtras {
	public static void Build(string scene) {
	}
}

// Builds the scene the game loads by name (Application.LoadLevel), as the engine would from the
// scene file: the root objects with the project's components and the settings they are given.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes {
	/// <summary>The scenes in build order; the first is the boot scene.</summary>
	public static readonly List<string> Names = new List<string> {
		"StartScreen", "MainGame", "MapScreen", "HowToPlayTutorial",
		"LevelSelectScreen", "LocationSelectionScreen", "XLTTutorialScreen", "MovieScreen",
	};

	public static void Install() {
		EngineLoop.sceneNames = Names;
		EngineLoop.sceneBuilder = Build;
	}

	public static void Build(string name) {
		Common.Prefabs();
		switch (name) {
			case "StartScreen": BootScene.Build(); break;
			case "MainGame": MainGameScene.Build(); break;
			case "MapScreen": MapScene.Build(); break;
			case "HowToPlayTutorial": HowToPlayScene.Build(); break;
			case "LevelSelectScreen": case "LocationSelectionScreen": case "XLTTutorialScreen": case "MovieScreen":
				OlderScenes.Build(name); break;
			default: Debug.LogError("[host] no scene named " + name); break;
		}
		SceneExtras.Build(name);
	}

	/// <summary>
	/// Picks a level the way the map does, after the calls the map makes on its start (the
	/// profile's achievements, the store's state), and opens the "MainGame" scene with it.
	/// </summary>
	public static void PlayLevel(string location, int number) {
		Common.Prefabs();
		AchievementSystem.loadCodeStaticAchievements();
		AchievementSystem.loadStateFromProvider();
		GameController.store = new Store(SceneKit.Settings<StoreItemEditor>("StoreItems").storeItems, "_profile" + Profiles.currentActiveProfileIndex);
		LevelManager.setGamePlayProperties(SceneKit.Settings<GamePlayProperties>("GamePlayProperties"));
		LevelManager.load();
		MainGameScreen.currentLevel = LevelManager.loadLevel(LevelManager.getLevelInfo(location, number - 1));
		if (MainGameScreen.currentLevel == null) throw new ArgumentException("no level " + number + " in " + location);
		EngineLoop.LoadScene("MainGame");
	}
}

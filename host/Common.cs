// Objects several scenes share (camera, event system, audio manager, ink-splash transition) and
// the prefabs the settings name, made once as GameObjects with the project's components and no art.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneKit;

public static class Common {
	public static Camera Camera(Vector3 position, float size) {
		// The "MainCamera" tag is what Unity's Camera.main looks for; the Animator is added
		// alongside the Camera component.
		GameObject go = Obj("Main Camera", null, typeof(Camera), typeof(Animator));
		go.tag = "MainCamera";
		go.transform.position = position;
		Camera cam = go.GetComponent<Camera>();
		// When the camera is orthographic this is half the view's height in world units, so 384
		// shows 768 units top to bottom.
		cam.orthographicSize = size;
		return cam;
	}

	public static void EventSystem() => Obj("EventSystem", null, typeof(EventSystem));

	public static AudioManager Audio() {
		AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
		audio.audioMixer = Settings<AudioMixer>("AudioMixer");
		return audio;
	}

	public static InkSplashEffect InkSplash() {
		GameObject go = Obj("InkSplash");
		InkSplashEffect ink = go.Add<InkSplashEffect>();
		ink.background.gameObject.Child("LoadingText");
		ink.background.gameObject.SetActive(false);
		ink.clearBG.gameObject.SetActive(false);
		return ink;
	}

	/// <summary>
	/// The card templates (achievement gold and silver, one per location) the level completion and
	/// the card collection copy: title and text, the greyed artifact with its piece slot, the gem.
	/// </summary>
	public static UICardCollection.CardMapping[] CardTemplates(GameObject parent) {
		// Both achievement names come first and the locations follow in settings order, so
		// result[i] matches names[i]; with three locations there are five cards and the locations
		// sit at indices 2 to 4.
		var names = new System.Collections.Generic.List<string> { "achievements.gold", "achievements.silver" };
		foreach (GamePlayProperties.Location loc in Settings<GamePlayProperties>("GamePlayProperties").Locations) names.Add(loc.name);
		var result = new UICardCollection.CardMapping[names.Count];
		for (int i = 0; i < names.Count; i++) {
			GameObject card = parent.Child("Card " + names[i], typeof(Canvas));
			card.Label("CardTitle");
			card.Label("CardContentText");
			card.Child("Alpha", typeof(SpriteRenderer));
			card.Child("Gem").SetActive(false);
			card.Child("newPieceFX").SetActive(false);
			GameObject artifact = card.Child("Artifact");
			artifact.Child("ArtifactGrayedOut", typeof(SpriteRenderer));
			artifact.Child("ArtifactPiece", typeof(SpriteRenderer), typeof(Animator)).SetActive(false);
			// Each template is left inactive, so copies made from it by Instantiate start inactive
			// too.
			card.SetActive(false);
			result[i] = new UICardCollection.CardMapping { locationName = names[i], template = card };
		}
		return result;
	}

	static bool prefabsMade;

	/// <summary>The prefabs the settings files name by path.</summary>
	public static void Prefabs() {
		// The flag makes repeated calls return at once instead of making the prefabs a second
		// time; it is set before any prefab is built, so a call that throws partway still counts
		// as done.
		if (prefabsMade) return;
		prefabsMade = true;
		foreach (string fx in new[] { "TileLockBreak", "TwinkleEffect", "LightningEffect", "Explode3x3", "ElectricArc", "FairyDustToPowerEffect", "GemMatchEffect", "BombFX", "CascadeGrammophone" }) {
			GameObject go = Prefab("Prefabs/FX/" + fx, typeof(ParticleSystem));
			// ParticleFireForget is handed the prefab's own ParticleSystem, which was added with
			// the prefab.
			go.AddComponent<ParticleFireForget>().m_ParticleSystem = go.GetComponent<ParticleSystem>();
			if (fx == "FairyDustToPowerEffect") go.AddComponent<UIFairyDustToPower>();
			if (fx == "CascadeGrammophone") go.Child("White Lines", typeof(ParticleSystem));
			if (fx == "GemMatchEffect") {
				// Only Type1 gets hand-defined colours, both white.
				go.Add<LightingParticlesColor>().handDefinedColors = new[] { new LightingParticlesColor.ParticleColor { type = GemType.Type1, color1 = Color.white, color2 = Color.white } };
				foreach (string side in new[] { "LightningLeft", "LightningRight", "LightningUp", "LightningDown" }) go.Child(side).SetActive(false);
			}
		}
		Prefab("Prefabs/UI/GemSelected");
		Prefab("Prefabs/UI/OutlinedText", typeof(TextMesh));

		GameObject tile = Prefab("Prefabs/Board/Tile");
		UITile uiTile = tile.Add<UITile>();
		// Each lock stage and the blocker gets a MeshRenderer and starts hidden.
		foreach (GameObject part in new[] { uiTile.m_Lock1, uiTile.m_Lock2, uiTile.m_Lock3, uiTile.m_Blocker }) {
			part.AddComponent<MeshRenderer>();
			part.SetActive(false);
		}
		tile.Child("Mesh", typeof(MeshRenderer), typeof(Animator));
		// This path was made by the FX loop above, so that loop has to run before this load.
		uiTile.blockerBreakEffect = (GameObject)Resources.Load("Prefabs/FX/TileLockBreak", typeof(GameObject));
		GameObject keyed = tile.Child("KeyedLock");
		UIKeyedLock keyedLock = keyed.AddComponent<UIKeyedLock>();
		GameObject set = keyed.Child("KeyHoles1");
		set.Child("lock1", typeof(MeshRenderer));
		keyedLock.keyHoleSets = new[] { set };
		keyed.SetActive(false);
		uiTile.m_KeyedLock = keyedLock;

		GameObject selector = Prefab("Prefabs/Board/BoardSelector");
		// No grid of position markers: the selector puts its root over the board's cell itself.
		selector.Add<UIBoardSelector>().rootPosition = null;
		foreach (string arrows in new[] { "RotatingArrows", "SlidingArrows" }) {
			GameObject pair = selector.Child(arrows);
			pair.Child("arrow1", typeof(SpriteRenderer));
			pair.Child("arrow2", typeof(SpriteRenderer));
		}

		string[] gems = { "gem1", "gem2", "gem3", "gem4", "gem5", "gem6", "gem7", "key", "stopwatch", "gemMatch5", "gemMatchL", "gemMatchT", "gemMatchX" };
		// Thirteen named gems plus the seven gemMatch4_ variants below make twenty gem prefabs.
		foreach (string name in gems) Gem("Prefabs/Gems/" + name);
		for (int i = 1; i <= 7; i++) Gem("Prefabs/Gems/gemMatch4_" + i);
	}

	static void Gem(string path) {
		GameObject gem = Prefab(path);
		UIGem ui = gem.Add<UIGem>();
		// The gem the prefab is (the board sets it again on each copy; the store's demo board does not).
		string name = System.IO.Path.GetFileName(path);
		// "gemMatch5" becomes "Match5" and then PowerGemMatch5, and "gemMatch4_2" becomes
		// "Match4_2", then "Match4Type2", then PowerGemMatch4Type2; Enum.Parse throws if no such
		// GemType exists. Other names such as "gem1" or "key" go through fromString.
		ui.type = name.StartsWith("gemMatch") ? (GemType)Enum.Parse(typeof(GemType), "PowerGem" + name.Substring(3).Replace("4_", "4Type")) : name.fromString();
		// BombFX comes from the FX loop, which runs before any Gem call.
		ui.m_BombFXPrefab = (GameObject)Resources.Load("Prefabs/FX/BombFX", typeof(GameObject));
		gem.Child("polySurface6", typeof(MeshRenderer));
		// In the name list only "key" ends this way, so only that gem gets UIKeyGem and its
		// animated Key child.
		if (path.EndsWith("key")) {
			gem.AddComponent<UIKeyGem>();
			gem.Child("Key", typeof(Animator));
		}
	}
}

/*
 * Shows one of three level info panels on the map node this component sits on, scaling it in and
 * out with LeanTween, and turns clicks on that panel's buttons into scene loads or node changes.
 * The show methods store the level data first and then call transitionIn, which hands both stored
 * LevelInfo values to the panel's UIInfoPanel. Update raycasts the mouse each frame and reads the
 * same stored levelInfo when a button is hit. currentPanel is the only record of which panel is
 * showing, and hideCurrentPanel clears it.
 */
using UnityEngine;

public class UINodePanel : MonoBehaviour {
	public GameObject normalPanel;
	public GameObject gameSummaryPanel;
	public GameObject neverPlayedPanel;
	/// <summary>
	/// Null when nothing is shown; the show methods compare against it so that a summary or another
	/// panel is not replaced.
	/// </summary>
	GameObject currentPanel;
	LevelInfo levelInfo, levelWinInfo;
	bool alreadyPressed;

	public void showNeverPlayedPanel(LevelInfo levelInfo) {
		// Stored even when the call returns early, so a later Play click still loads this level.
		this.levelInfo = levelInfo;

		if(currentPanel == gameSummaryPanel || currentPanel == normalPanel) return;

		transitionIn(neverPlayedPanel);
	}

	public void showNormalPanel(LevelInfo levelInfo) {
		this.levelInfo = levelInfo;

		if(currentPanel == gameSummaryPanel || currentPanel == neverPlayedPanel) return;

		transitionIn(normalPanel);
	}

	public void showGameSummaryPanel(LevelInfo levelWinInfo, LevelInfo levelInfo) {
		this.levelWinInfo = levelWinInfo;
		this.levelInfo = levelInfo;

		transitionIn(gameSummaryPanel);
	}

	public void hideCurrentPanel() {
		transitionOut(currentPanel);
	}
	void transitionIn(GameObject panel) {
		currentPanel = panel;
		currentPanel.SetActive(true);
		// levelWinInfo keeps whatever the last showGameSummaryPanel call set, so normal and
		// never-played panels receive that value too.
		currentPanel.GetComponent<UIInfoPanel>().setupInfo(levelInfo, levelWinInfo);

		// Cancels any running scale tween first, so a quick hide and show cannot leave two tweens
		// fighting over the scale.
		LeanTween.cancel(currentPanel);
		LeanTween.scale(currentPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeOutBack);
	}

	void transitionOut(GameObject panel) {
		if(panel == null) return;

		LeanTween.cancel(currentPanel);
		LeanTween.scale(currentPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeOutQuad);
		// Cleared at once while the shrink tween still runs; the object stays active at zero
		// scale.
		currentPanel = null;
	}
	void Update () {
		// No clicks are handled while the settings panel is open or when no map screen exists.
		if(MapScreen.Instance == null || MapScreen.Instance.settingsPanel.activeSelf){
			return;
		}

		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
			// alreadyPressed blocks a second trigger until the mouse button is released, which is
			// checked at the end of Update.
			if(Input.GetMouseButtonDown(0) && !alreadyPressed) {
				// A button counts only when its grandparent is this node's transform, so buttons
				// on other nodes' panels are ignored.
				if(hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject.name == "PlayButton" && hit.collider.gameObject.transform.parent.parent == transform) {
					// Hiding the hit button also takes its collider out of later raycasts.
					hit.collider.gameObject.SetActive(false);

					AudioManager.PlaySfx(AudioClips.Click);

					if(MapNodeBase.currentNodeShowingSummary != null) {
						MapScreenCameraController.finalDistanceToTarget = 9f;
						MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, MapNodeBase.currentNodeShowingSummary.gameObject.transform.position, null, 3f);
					}

					float timeAnim = 0.2f;
					LeanTween.scale(hit.collider.gameObject, new Vector3(0.48f, 0.48f, 0.48f), timeAnim)
						.setEase(LeanTweenType.easeInOutSine).setRepeat(2).setLoopPingPong();

					// The level is loaded into the static currentLevel before the scene transition
					// starts, so the MainGame scene can read it.
					MainGameScreen.currentLevel = LevelManager.loadLevel(levelInfo);

					GameObject gp = MapScreen.Instance.inkSplashEffectObject;
					InkSplashEffect script = gp.GetComponent<InkSplashEffect>();

					script.loadScene("MainGame");
					MapScreen.Instance.hudObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

					// Swaps the panel's stats text for the hint line while the scene loads; each
					// child is looked up by name and skipped if absent.
					GameObject go = hit.collider.gameObject.transform.parent.gameObject.FindChildByName("FirstInfoLine");
					if(go != null) go.SetActive(false);
					go = hit.collider.gameObject.transform.parent.gameObject.FindChildByName("SecondInfoLine");
					if(go != null) go.SetActive(false);

					go = hit.collider.gameObject.transform.parent.gameObject.FindChildByName("HighScoreText");
					if(go != null) go.SetActive(false);
					go = hit.collider.gameObject.transform.parent.gameObject.FindChildByName("TextDecoration 2");
					if(go != null) go.SetActive(false);
					go = hit.collider.gameObject.transform.parent.gameObject.FindChildByName("HintOfTheDay");
					if(go != null) go.SetActive(true);

					alreadyPressed = true;
				} else if(hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject.name == "NextLevelButton" && hit.collider.gameObject.transform.parent.parent == transform) {

					AudioManager.PlaySfx(AudioClips.Click);

					float timeAnim = 0.2f;
					LeanTween.scale(hit.collider.gameObject, new Vector3(0.48f, 0.48f, 0.48f), timeAnim)
						.setEase(LeanTweenType.easeInOutSine).setRepeat(2).setLoopPingPong();

					// An empty 0.2 s tween serves as a timer, so the button pulse plays before the
					// map moves to the next node.
					LeanTween.value(gameObject, 0f, 1f, 0.2f)
						.setOnComplete(()=> {
							MapScreen.Instance.goToNextNode(levelInfo.levelNumber + 1, true);
						});

					alreadyPressed = true;
				} else if(currentPanel == gameSummaryPanel) {
					MapScreen.Instance.goToNextNode(levelInfo.levelNumber + 1, false);
				}
			}
		}

		if(!Input.GetMouseButton(0)) {
			alreadyPressed = false;
		}
	}
}

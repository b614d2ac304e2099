/*
 * Drives a UICoverFlow on the same GameObject from horizontal pan gestures, registering a TouchKit
 * pan recognizer while enabled and removing it on disable.
 */
using UnityEngine;
[RequireComponent(typeof(UICoverFlow))]
public class CoverFlowPanDetector : MonoBehaviour {
	private UICoverFlow coverflow;
	private TKAbstractGestureRecognizer recognizer;
	private Vector2 previousLocation;
	public float threshold = 0.1f;

	void OnEnable() {
		setupTouch();
		coverflow = GetComponent<UICoverFlow>();
	}

	void OnDisable() {
		if(recognizer != null) {
			TouchKit.removeGestureRecognizer(recognizer);
			recognizer = null;
		}
	}

	void setupTouch() {
		TKPanRecognizer panRecognizer = new TKPanRecognizer(.5f);
		this.recognizer = panRecognizer;
		panRecognizer.gestureRecognizedEvent += this.onPan;
		panRecognizer.gestureCompleteEvent += this.onTouchEnd;
		
		TouchKit.addGestureRecognizer(panRecognizer);
	}
	
	void onPan(TKPanRecognizer sender) {
		if(sender.deltaTranslation.x != 0f) {
			// Negated, so a 100-unit drag to the right flows by -1.
			coverflow.Flow(-sender.deltaTranslation.x * 0.01f);
		}
		previousLocation = sender.touchLocation();
	}
	
	void onTouchEnd(TKPanRecognizer sender) {
		float dir = -sender.deltaTranslation.x * 0.005f;
		// Example: a final delta of -30 gives dir 0.15, which is above the 0.1 threshold, so the
		// flow coasts via Inertia; smaller releases call Flow() with no argument instead.
		if(Mathf.Abs(dir) > threshold) {
			coverflow.Inertia(dir);
		} else {
			coverflow.Flow();
		}
	}
}

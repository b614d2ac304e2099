/*
 * Lets the player tap a cover-flow item. A TouchKit tap recognizer, added while enabled, raycasts
 * from attachedCamera and flows the sibling UICoverFlow to the hit object.
 */
using UnityEngine;
[RequireComponent(typeof(UICoverFlow))]
public class CoverFlowTapDetector : MonoBehaviour {
	public Camera attachedCamera;
	private UICoverFlow coverflow;
	private TKAbstractGestureRecognizer recognizer;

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
		TKTapRecognizer tapRecognizer = new TKTapRecognizer();
		this.recognizer = tapRecognizer;
		tapRecognizer.gestureRecognizedEvent += this.onTap;
		
		TouchKit.addGestureRecognizer(tapRecognizer);
	}

	void onTap(TKTapRecognizer sender) {
		// attachedCamera must be assigned in the inspector; taps that hit no collider are ignored.
		Ray ray = this.attachedCamera.ScreenPointToRay(sender.touchLocation());
		RaycastHit hit;
		if(Physics.Raycast( ray.origin, ray.direction, out hit )) {
			this.GetComponent<UICoverFlow>().Flow(hit.collider.gameObject);
		}
	}
}

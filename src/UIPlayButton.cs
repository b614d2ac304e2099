/*
 * Pulses a button by scaling it up and back, then invokes a caller's callback when the pulse ends;
 * a disabled button ignores clicks.
 */
using UnityEngine;

public class UIPlayButton : MonoBehaviour {
	bool disabled;

	void Start() {
	}

	public void onClick(object onCompleteParam, System.Action<object> onComplete) {
		if(disabled) return;

		float onClickTime = 0.15F;
		// Scale is taken from y and used for all axes. For example, a y of 0.5 tweens to 0.55 and
		// back, twice, before onComplete receives onCompleteParam.
		float onClickScale = transform.localScale.y * 1.1F;
		LeanTween.scale(gameObject, new Vector3(onClickScale, onClickScale, onClickScale), onClickTime)
			.setRepeat(2)
			.setEase(LeanTweenType.easeOutSine)
			.setLoopType(LeanTweenType.pingPong)
			.setOnCompleteParam(onCompleteParam)
			.setOnComplete(onComplete);
	}

	public void setDisabled(bool disabled) {
		this.disabled = disabled;

		if(disabled) {
			// Only greys the Image; the disabled flag alone is what blocks clicks.
			GetComponent<UnityEngine.UI.Image>().color = new Color(0.4f, 0.4f, 0.4f);
		} else {
			GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1);
		}
	}
}

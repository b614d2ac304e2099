/*
 * Plays a delayed fade-and-rise message. invoke shows an alternate child text for any language
 * other than "en", stores the callback, and schedules startAnimation after 2.5 seconds.
 * startAnimation scales the object to one and pulses either the sprite's or the alternate text's
 * alpha. It also moves the object up one unit over 2.1 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIFadeInOutUpgoingText: MonoBehaviour {
	bool isEnglish = true;
	Action lastCallback;

	public void invoke(Action onComplete = null) {	
		if (Localization.currentLanguage != "en") {
			GameObject altText = gameObject.FindChildByName ("LocalizedTextAlt");
			altText.SetActive(true);
			isEnglish = false;
		}

		this.lastCallback = onComplete;

		Invoke ("startAnimation", 2.5f);
	}

	void startAnimation() {
		/* Fade in and out custom message */
		SpriteRenderer sr = this.gameObject.GetComponent<SpriteRenderer>();
		Vector3 startPos = transform.localPosition;
		Text alt = gameObject.FindChildByName ("Text").GetComponent<Text>();

		LeanTween.scale(this.gameObject, Vector3.one, 0.7f );
		LeanTween.value(this.gameObject, 0, 1, 1).setLoopPingPong().setRepeat(2).setOnUpdate(delegate(float f) {
			if (isEnglish) {
				sr.color = sr.color.withAlpha(f);
			} else {
				alt.color = alt.color.withAlpha(f);
			}
		});
		
		LeanTween.moveLocal(this.gameObject, startPos + new Vector3(0,1,0), 2.1f).setOnComplete(delegate() {
			transform.localPosition = startPos;
			transform.localScale = Vector3.zero;

			if (lastCallback != null) {
				lastCallback();
			}
		});
	}
}

/*
 * Displays a power's charge either as an animated shader fill or as a row of lit segments, and
 * switches ready-state sounds, effects and animators when the charge reaches full. setProgress is
 * the single entry point for charge: it clamps, picks the fill or segment path by isFrenzy,
 * updates the status LED and toggles the ready visuals. Update recolors particle effects and the
 * LED once, then for rotate bars periodically pulses the ready effects toward the camera. The
 * intro methods drive setProgress from a tween and finish on nextToSetProgress.
 */
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
	public float updateTime = 1.6f;
	public GameObject liquid;
	public bool isFrenzy;
	public bool isRotate;
	public bool isSlide;
	public Color color;
	public bool useColorOfPowerForReadyEffects;
	public GameObject[] powerIsReadyEffects;
	public Animator[] powerIsReadyAnimations;
	public UIStatusLED statusLED;
	public GameObject[] ledEffects;
	/// <summary>
	/// The second of a 20-second cycle in which this bar may pulse, so bars with different values
	/// pulse at different times.
	/// </summary>
	public int rotateInterleaveNumber = 0;
	bool isInInitialPowerPresentationMode = false;
	float nextToSetProgress = 0;
	/// <summary>
	/// Starts at -1 so the setProgress(0) call in Start is not skipped; the first fill tween then
	/// runs from -1 to 0.
	/// </summary>
	float progress = -1;
	float oldProgress = -1;
	float coolDown;
	float coolDownInterval = 5f;
	[HideInInspector]
	public bool doNotShowPowerIsReadyEffects;
	System.Collections.Generic.List<Vector3> originalEffectPositions = new System.Collections.Generic.List<Vector3>();
	System.Collections.Generic.List<Vector3> originalEffectScales = new System.Collections.Generic.List<Vector3>();

	public void Start() {
		setProgress(0);

		foreach(GameObject go in powerIsReadyEffects) {
			originalEffectPositions.Add(go.transform.position);
			// Recorded in the same order as powerIsReadyEffects;
			// cancelPowerIsReadyEffectAnimations relies on that index match.
			originalEffectScales.Add(go.transform.localScale);
		}
	}

	bool updatedColors = false;

	public void Update() {
		if(!updatedColors) {
			updateColors();
		}

		showPowerIsReady();
	}

	public void shutoff() {
		color = Color.black;
		setProgress(-1);
		updateColors();

		if(statusLED != null) {
			statusLED.gameObject.SetActive(false);
		}
	}

	public void enableStatusLED() {
		if(statusLED != null) {
			statusLED.gameObject.SetActive(true);	
		}
	}

	public void setProgress(float progress, float time = 1.6f) {
		// Compares the clamped value, so repeated calls with 1.3 after reaching 1 do nothing and
		// do not replay sounds.
		if(this.progress == Mathf.Clamp01(progress)) return;

		oldProgress = this.progress;
		this.progress = Mathf.Clamp01(progress);
		// This time also sets the delay before the ready effects appear below; updateLiquid itself
		// is called with its default.
		this.updateTime = time;

		if(!isFrenzy) {
			updateLiquid();
		} else {
			updateTesla();
		}

		if(statusLED != null) {
			statusLED.setBrightness(this.progress);
		}

		if(this.progress == 1f) {
			if(isFrenzy) AudioManager.PlaySfx(AudioClips.FrenzyReadyToUse);
			if(isSlide) AudioManager.PlaySfx(AudioClips.SlideReadyToUse);
			if(isRotate) AudioManager.PlaySfx(AudioClips.RotateReadyToUse);

			if(powerIsReadyAnimations.Length == 0) {
				foreach(GameObject go in powerIsReadyEffects) go.SetActive(true);
			} else {
				// When animators are present, the effects turn on only after a timer of the given
				// time, so the switch animation plays first.
				LeanTween.value(this.gameObject, 0f, 1f, time).setOnComplete((object a) => {
					foreach(GameObject go in powerIsReadyEffects) go.SetActive(true);
				});
			}
			foreach(Animator anim in powerIsReadyAnimations) anim.SetBool("isSwitchActive", true);
		} else {
			if(isFrenzy) AudioManager.stop(AudioClips.FrenzyReadyToUse);
			if(isSlide) AudioManager.stop(AudioClips.SlideReadyToUse);
			if(isRotate) AudioManager.stop(AudioClips.RotateReadyToUse);

			foreach(GameObject go in powerIsReadyEffects) go.SetActive(false);
			foreach(Animator anim in powerIsReadyAnimations) anim.SetBool("isSwitchActive", false);
		}
	}

	public float getProgress() {
		return this.progress;
	}

	void showPowerIsReady() {
		// Runs only for a full rotate bar, while no power is active, effects are not suppressed
		// and no tutorial is running.
		if(!isRotate || progress < 1f || MainGameScreen.Instance.currentlyPowerIsActive || this.doNotShowPowerIsReadyEffects || (MainGameScreen.Instance.tutorialToPlay != null && MainGameScreen.Instance.tutorialToPlay.isCurrentlyRunning())) {
			return;
		}

		coolDown -= Time.deltaTime;
		if(coolDown <= 0) {
			// After the cooldown ends, the bar waits for its matching second: with
			// rotateInterleaveNumber 3 it fires at 3, 23 or 43 s. The 5 s cooldown then means the
			// next chance comes 20 s later.
			if ((int)(Time.time) % 20 == rotateInterleaveNumber) {
				coolDown = coolDownInterval;

				foreach(GameObject go in powerIsReadyEffects) {
					GameObject copyGo = go;
					// An offset of 300 units; subtracting it moves the effect toward the camera,
					// and the ping-pong brings it back.
					Vector3 dirToCam = -(Camera.main.transform.position - go.transform.position).normalized * 300f;
					LeanTween.move(go, go.transform.position - dirToCam, 3f).setLoopPingPong().setRepeat(2);
					LeanTween.value(go, go.transform.localScale, go.transform.localScale * 2f, 1.5f).setEase(LeanTweenType.easeInSine).setOnUpdate((Vector3 v3) => {
						copyGo.transform.localScale = v3;
					}, null).setLoopPingPong().setRepeat(2);
				}
			}
		}
	}

	public void cancelPowerIsReadyEffectAnimations() {
		for(int i = 0; i < powerIsReadyEffects.Length; ++i) {
			GameObject go = powerIsReadyEffects[i];
			LeanTween.cancel(go);
			// Position returns to the local origin and scale to the value recorded in Start.
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = originalEffectScales[i];
		}
	}

	public void initialLoadoutShow() {
		if(isFrenzy) {
			doFrenzyIntroStuff();
			return;
		}

		this.progress = 1f;
		updateLiquid(0.001f);
		foreach(GameObject go in powerIsReadyEffects) go.SetActive(true);
		foreach(Animator anim in powerIsReadyAnimations) anim.SetBool("isSwitchActive", true);
		if(statusLED != null) {
			statusLED.startLEDBlink(0.9f);
		}

		VFXSystem.createEffect(VFXEffects.TileLockBreak, liquid.transform.position);
		// The tween starts above 1 and setProgress clamps, so the bar holds full until the value
		// drops below 1 and then drains to 0.
		LeanTween.value(this.gameObject, 2.5f, 0, 4f)
			.setOnUpdate((float f) => {
				setProgress(f);
			})
			.setEase(LeanTweenType.easeInOutQuart)
			.setOnComplete((object a)=> { 
				setProgress(this.nextToSetProgress);
				if(statusLED != null) {
					statusLED.setBrightness(0.3f);
				}
			});
	}

	void doFrenzyIntroStuff() {
		VFXSystem.createEffect(VFXEffects.TileLockBreak, liquid.transform.position);
		if(statusLED != null) {
			statusLED.startLEDBlink(0.9f);
		}

		// Overshoots to 1.4 and back, twice; values above 1 show as full.
		LeanTween.value(this.gameObject, 0f, 1.4f, 1.5f)
			.setOnUpdate((float f) => {
				setProgress(f);
			})
			.setLoopPingPong()
			.setRepeat(2)
			.setEase(LeanTweenType.easeInOutBounce)
			.setOnComplete((object a)=> { 
				setProgress(this.nextToSetProgress);
				if(statusLED != null) {
					statusLED.setBrightness(0.3f);
				}
			});
	}

	void updateLiquid(float time = 1.6f) {
		LeanTween.cancel(liquid);
		// Tweens the shader's _Progress from the previous value to the new one, on the first
		// MeshRenderer under liquid, inactive ones included.
		LeanTween.value(liquid, oldProgress, progress, time)
			.setEase(LeanTweenType.easeOutQuart)
			.setOnUpdate((float v) => {
				liquid.GetComponentsInChildren<MeshRenderer>(true)[0].material.SetFloat("_Progress", v);
			});
	}
	
	void updateTesla() {
		for(int i = 0; i < liquid.transform.childCount; ++i) {
			Color colour = Color.black;
			// Child i lights when progress times the child count reaches i. With 4 children and
			// 0.5, children 0 to 2 light; child 0 is lit even at 0.
			if(progress * liquid.transform.childCount >= i) {
				colour = color;
			}
			liquid.transform.GetChild(i).GetComponent<MeshRenderer>().material.SetColor("_Color", colour);
		}
	}

	void updateParticleSystemColors() {
		if(!useColorOfPowerForReadyEffects) return;
		foreach(GameObject go in powerIsReadyEffects) {
			System.Collections.Generic.List<ParticleSystem> pss = new System.Collections.Generic.List<ParticleSystem>();
			pss.Add(go.GetComponent<ParticleSystem>());
			// The empty prefix picks up every child the helper returns, in addition to the root's
			// own system added above.
			foreach(GameObject childGo in go.FindChildrenByNameStart("")) {
				if(childGo.GetComponent<ParticleSystem>() != null) pss.Add(childGo.GetComponent<ParticleSystem>());
			}

			foreach(ParticleSystem ps in pss) {
				ps.startColor = color;		
			}
		}
	}

	void updateStatusLEDColor() {
		if(statusLED == null) return;

		statusLED.updateColor(color);
		statusLED.stopLEDBlink();

		if(ledEffects.Length > 0) {
			foreach(GameObject go in ledEffects) {
				// Keeps each system's own alpha and replaces only its color.
				float alpha = go.GetComponent<ParticleSystem>().startColor.a;
				go.GetComponent<ParticleSystem>().startColor = saturateColor(color, alpha);

				foreach(ParticleSystem childPs in go.GetComponentsInChildren<ParticleSystem>()) {
					alpha = childPs.startColor.a;
					childPs.startColor = saturateColor(color, alpha); 
				}
			}
		}
	}

	/// <summary>
	/// Saturation is forced to full, keeping hue and value and the caller's alpha.
	/// </summary>
	Color saturateColor(Color original, float alpha) {
		float h, s, v;
		original.asHSV(out h, out s, out v);
		Color saturated = ColorExt.fromHSV(h, 1f, v);
		saturated.a = alpha;

		return saturated;
	}

	public void updateColors() {
		// The flag makes Update call this just once unless it is reset.
		updatedColors = false;
		updateParticleSystemColors();
		updateStatusLEDColor();
		updatedColors = true;
	}

	public void activateAnimators() {
		foreach(Animator anim in powerIsReadyAnimations) anim.SetBool("isSwitchActive", true);
	}
}

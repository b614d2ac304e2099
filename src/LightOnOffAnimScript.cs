/*
 * Blinks a Light by tweening its intensity with LeanTween. Update alternates a fade up and a fade
 * down until stop fades it to zero, and start resumes blinking at a new speed. oneTimeBlink pulses
 * up and back once, and setBrightness scales the blink peak.
 */
using UnityEngine;

public class LightOnOffAnimScript : MonoBehaviour {


	float nextTime;	// for blinking
	float blinkSpeed = 1.0f;
	float targetBrightness = 1.0f;
	bool stopped = false;
	float _start = 0f;
	float _end = 8f;

	bool transitionToOn = true;

	// Update is called once per frame
	void Update () {

		if(stopped)
			return;
		// blink stuff

		if(Time.time > nextTime)
		{
			// A fade lasts blinkSpeed, but the next one starts only after twice that; with speed
			// 1, it fades for 1 s, then holds for 1 s.
			nextTime = Time.time + (blinkSpeed*2);

			// Cancels any running tween on this object so two never set intensity at once.
			LeanTween.cancel(gameObject);

			if(transitionToOn)
			{
				LeanTween.value(gameObject, _start, _end, blinkSpeed).setOnUpdate((float v)=>{
					gameObject.GetComponent<Light>().intensity = v * targetBrightness;
				}).setEase(LeanTweenType.easeOutExpo);
			}
			else
			{
				LeanTween.value(gameObject, _end, _start, blinkSpeed).setOnUpdate((float v)=>{
					gameObject.GetComponent<Light>().intensity = v * targetBrightness;
				}).setEase(LeanTweenType.easeInExpo);
			}

			transitionToOn = !transitionToOn;
		}
	}
	public void stop(){
		if(stopped)
			return;

		stopped = true;
		LeanTween.cancel(gameObject);

		LeanTween.value(gameObject, 8, 0, blinkSpeed/3).setOnUpdate((float v)=>{
			gameObject.GetComponent<Light>().intensity = v;
		}).setEase(LeanTweenType.easeInOutCubic);
	}


	public void start(float blinkSpeed){
		this.blinkSpeed = blinkSpeed;
		nextTime = Time.time + blinkSpeed;
		stopped = false;
	}

	public void oneTimeBlink(float time){

		LeanTween.cancel(gameObject);
		
		LeanTween.value(gameObject, 0, 8f, time/2f).setOnUpdate((float v)=>{
			gameObject.GetComponent<Light>().intensity = v;
		}).setEase(LeanTweenType.easeInOutCubic).setLoopType(LeanTweenType.pingPong).setLoopCount(2);

	}

	public void setBrightness(float brightness){
		// Keeps the scale at 0.3 or above, so a blink peaks at 2.4 or more.
		targetBrightness = Mathf.Max(0.3f, brightness);
	}
}

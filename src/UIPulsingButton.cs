/*
 * Plays a pulse animation on a map button after the shop has been open for seven seconds, and
 * returns the button to its idle state otherwise.
 */
using UnityEngine;

public class UIPulsingButton : MonoBehaviour {
	Animator animator;
	private bool alreadyTriggered;
	private float cooldown;
	private float cooldownMax = 7f;

	void Start () {
		animator = GetComponent<Animator>();
	}

	void Update () {
		if(MapScreen.Instance.isShop) {
			cooldown -= Time.deltaTime;
			// alreadyTriggered keeps the pulse from restarting every frame once the countdown
			// ends.
			if(cooldown <= 0 && !alreadyTriggered) {
				alreadyTriggered = true;
				switchOn();
			}
		} else {
			// Runs every frame outside the shop, replaying the idle state and refilling the
			// countdown.
			resetCooldown();
		}
	}
	public void resetCooldown() {
		cooldown = cooldownMax;
		alreadyTriggered = false;
		switchOff();
	}
	public void switchOn() {
		 animator.Play("MapButton_Pulse");
	}

	public void switchOff() {
		animator.Play("New State");
	}
}

/*
 * Drives power-up animations on the board UI through a single static instance, which is recorded
 * in Start. Static calls check for that instance, then set one named bool on each usable animator
 * in the configured array.
 */
using System;
using UnityEngine;

public class BoardAnimationsController : MonoBehaviour
{
	public Animator[] uiPowerUpAnimators;

	public Animator[] uiPowerButtonAnimators;

	/// <summary>
	/// Set only in Start, so static calls made before this component has started hit checkInstance
	/// and throw.
	/// </summary>
	private static BoardAnimationsController instance;

	private void Start()
	{
		instance = this;
	}

	public static void setPowerActive(bool isAPowerActive)
	{
		checkInstance();
		setAnimatorBools(instance.uiPowerUpAnimators, "isPoweredUp", isAPowerActive);
	}

	private static void setAnimatorBools(Animator[] animators, string key, bool value)
	{
		if (animators == null)
		{
			return;
		}
		// Animators that are null, inactive or disabled are skipped, so they keep whatever bool
		// value they had before this call.
		foreach (Animator animator in animators)
		{
			if (animator != null && animator.isActiveAndEnabled)
			{
				animator.SetBool(key, value);
			}
		}
	}

	private static void checkInstance()
	{
		if (instance == null)
		{
			throw new NullReferenceException("Please assign BoardAnimationsController to the Board GameObject!");
		}
	}
}

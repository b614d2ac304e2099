/*
 * Starts playWhenFailed as a child queue that receives forwarded button presses, without waiting
 * for it.
 */
using UnityEngine;

public static class PlayAnimationQueueExtension
{
	public static void doPlayAnimationQueue(this AnimationQueueItem source)
	{
		source.childAnimation = source.playWhenFailed;

		source.playWhenFailed.runTutorial();

		source.finished = true;
	}
}

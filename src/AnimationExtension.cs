/*
 * Plays one animator state for a queue item and sets its wait time from the controller's clip at
 * the same index. If the item must wait, control passes to doWait; otherwise the item is marked
 * finished at once.
 */
using UnityEngine;


public static class AnimationExtension
{
	public static void doAnimation(this AnimationQueueItem source)
	{
		if(source.animationClip == null || source.selectedAnimationState < 0 || source.selectedAnimationState >= source.animationStates.Length)
		{
			source.finished = true;
			return;
		}

		source.animationClip.Play(source.animationStates[source.selectedAnimationState]);




		RuntimeAnimatorController controller = source.animationClip.runtimeAnimatorController;
		
		
		// This lookup assumes the controller lists its clips in the same order as animationStates.
		// If the index is out of range, waitTime keeps its previous value.
		if(controller.animationClips.Length > source.selectedAnimationState)
		{
			source.waitTime = controller.animationClips[source.selectedAnimationState].length;

			
		}
		else
		{
			Debug.LogError("[AnimationQueue] the animator '" + source.animationClip.name + "' makes some problems. We don't now the waiting time!");
		}
		
		if(source.waitForAnimationToFinish)
		{
			source.doWait();
		}
		else
		{
			source.finished = true;
		}
	}
}

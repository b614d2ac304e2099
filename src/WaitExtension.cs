/*
 * Finishes a queue item after waitTime seconds. A temporary GameObject acts as the tween target
 * and is destroyed when the tween completes, and any leftover target is destroyed first.
 */
using UnityEngine;

public static class WaitExtension
{
	public static void doWait(this AnimationQueueItem source)
	{
		if (source.tmpGO != null)
		{
			Object.Destroy(source.tmpGO);
		}
		source.tmpGO = new GameObject("Tmp Wait Object");
		LeanTween.value(source.tmpGO, 0f, 1f, source.waitTime).setOnComplete(delegate(object a)
		{
			Object.Destroy(source.tmpGO);
			source.tmpGO = null;
			source.finished = true;
		});
	}
}

/*
 * Sets every listed GameObject active or inactive and skips null slots with a warning. When
 * enabling, it starts the animators of the first UIProgressBar under each object, inactive
 * children included, and the item finishes immediately.
 */
using UnityEngine;

public static class EnableDisableExtension
{

	public static void doEnableDisableGO(this AnimationQueueItem source, bool enable)
	{
		if(source.enablingGameObject != null)
		{
			for(int i = 0; i < source.enablingGameObject.Length; i ++)
			{
				if(source.enablingGameObject[i] == null)
				{
					Debug.LogWarning("[AnimationQueue] " + source.description + " has a NULL object at enable/disable");
					continue;
				}

				source.enablingGameObject[i].SetActive(enable);

				if(enable && source.enablingGameObject[i].GetComponentsInChildren<UIProgressBar>(true).Length > 0)
				{
					source.enablingGameObject[i].GetComponentsInChildren<UIProgressBar>(true)[0].activateAnimators();
				}
			}
		}
		
		source.finished = true;
	}
}

/*
 * Writes the item's text into its UI Text, or else its TextMesh. The text is localized first when
 * a scene Localization object has autoConvertSpecialStrings set and the text is a special string.
 * The item finishes immediately even if no target exists.
 */
using System;

using UnityEngine;

public static class SetTextExtension
{
	public static void doSetText(this AnimationQueueItem source)
	{
		Localization local = UnityEngine.Object.FindObjectOfType<Localization>();	
		
		string realText = source.text;
		
		
		if(local != null && local.autoConvertSpecialStrings)
		{
			
			if(Localization.isSpecialString(realText))
			{
				realText = Localization.localize(realText);
			}
		}

		tryToSetText(source, realText);
		
		source.finished = true;
	}

	private static void tryToSetText(AnimationQueueItem source, string text)
	{
		if(source.textObject != null)
		{
			source.textObject.text = text;
		}
		else if(source.textObject3d != null)
		{
			source.textObject3d.text = text;
		}
		else
		{
			Debug.LogError("[AnimationQueue]::setText - oh no! Either a normal text object or a 3d text object must be given to set a text properly!");
		}
	}
}

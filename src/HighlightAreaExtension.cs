/*
 * Keeps at most one board highlight alive, in a static field shared by all queue items. The
 * Highlight action destroys any existing highlight and instantiates a new selector from the game
 * screen's prefab, sized to the item's rectangle. Any other action only removes the current
 * highlight, and the item finishes immediately either way.
 */
using UnityEngine;

public static class HighlightAreaExtension
{
	private static UIBoardSelector currentHighlight = null;

	public static void doHighlightArea(this AnimationQueueItem source)
	{
		

		if(source.highlightAction == AnimationQueueItem.HighlightAction.Highlight)
		{
			//is there already a highlight?
			if(currentHighlight != null)
			{
				removeCurrentHighlight();
			}
			
			
			
			currentHighlight = GameObject.Instantiate( MainGameScreen.Instance.frontendProperties.areaEmphasizePrefab) as UIBoardSelector;
			
			
			currentHighlight.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
			currentHighlight.gameObject.FindChildByName("root").transform.position = Vector3.zero;
			// The last two arguments are inclusive spans, e.g. startX 2 and endX 4 give 3; the
			// first two are the end coordinates minus one.
			currentHighlight.setDimensions(source.endX-1, source.endY-1, source.endX - source.startX+1, source.endY - source.startY+1);
			currentHighlight.activate();
			
			
			currentHighlight.gameObject.SetActive(true);
		}
		else
		{
			removeCurrentHighlight();
		}
		
		source.finished = true;
	}

	static void removeCurrentHighlight()
	{
		if(currentHighlight != null)
		{
			currentHighlight.gameObject.Destroy();
			currentHighlight = null;
		}
	}

}

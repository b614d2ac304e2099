/*
 * Shows the panels of the tutorial whose type matches the static currentType, one at a time. Start
 * hides every panel of all tutorials and shows the first panel of the match; each next click moves
 * on by one panel, and a click on the last one loads the level selection scene.
 */
using UnityEngine;
using System;

public class XLTTutorialScreen : MonoBehaviour
{
	//exposed
	
	[Serializable]
	public class MatchTutorial
	{
		public SpecialMatchType type;
		
		public GameObject[] panels;
		
	}
	public static SpecialMatchType currentType = SpecialMatchType.MatchL;
	public MatchTutorial[] tutorials;
	
	private MatchTutorial currentTutorial;
	private int currentIndex;
	// Use this for initialization
	void Start ()
	{
		foreach(var tut in tutorials)
		{
			if(tut.type == currentType)
			{
				currentTutorial = tut;
			}

			tut.panels.forEach(panel => 
                               {
				panel.SetActive(false);
			});
		}
		
		currentTutorial.panels[0].SetActive(true);
		currentIndex =0;
	}
	
	public void onNextButtonClick ()
	{
		currentIndex++;
		if(currentIndex < currentTutorial.panels.Length)
		{
			currentTutorial.panels[currentIndex-1].SetActive(false);
			currentTutorial.panels[currentIndex].SetActive(true);
		}
		else
		{
			Application.LoadLevel(LocationSelectionScreen.levelSelectionScreen);
		}
	}
}

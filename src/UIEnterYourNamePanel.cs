/*
 * Every frame, waits until the current profile has a non-empty name other than the one excluded
 * string, then presses the map intro's next button with the ConfirmName child.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEnterYourNamePanel : MonoBehaviour
    {
	public UIAnimationQueue mapIntro;

	// Update is called once per frame
	void Update ()
	    {
		bool isNameKnown = !string.IsNullOrEmpty (Profiles.getCurrentProfileName ()) && Profiles.getCurrentProfileName () != "Jackie";
		if (isNameKnown && mapIntro != null) {
			mapIntro.onNextButtonPressed (gameObject.FindChildByName ("ConfirmName"));
			// Clearing the reference makes the press happen only once.
			mapIntro = null;
		}
	    }

    }

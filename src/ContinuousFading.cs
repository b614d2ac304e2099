using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines a class which permits fading-out and -in of the attached GameObject and its text component.
/// </summary>
public class ContinuousFading : MonoBehaviour 
{
	// Defines a reference to the main component defining UI text for this class.
	public GameObject objContainingTextField;
    /// <summary>
    /// Stays null when the target object has no Text, in which case Update does nothing.
    /// </summary>
    private Text text;

	// Defines a marker representing the next 'state' resulting from a compulsory wait of 'coolDown' (in seconds).
	float nextState;
    /// <summary>
    /// The first fade starts one second after the component begins updating.
    /// </summary>
    float coolDown = 1f; // One second between state changes.	

	// Use this for initialization
	void Start () 
	{
		// Throws if objContainingTextField is left unassigned.
		text = objContainingTextField.GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if ( text == null )
        {
            // Without a Text component there is nothing to fade, so blinking never starts.
            return;
        }

		// Stop blinking while the text has been faded out because the game is active.
		if( GetComponent<UIFadeWhenGameActive>() != null && GetComponent<UIFadeWhenGameActive>().m_Faded )
		{
			// Returning before the countdown freezes the timer, so blinking resumes with the
			// remaining wait once the label is no longer faded.
			return;
		}
		
        // Counts down by frame time, so the blink period follows real elapsed time rather than
        // frame count.
        coolDown -= Time.deltaTime;

        // nextState starts at 0, so the first fade goes to transparent, then alternates with
        // opaque. Each fade takes one second and the wait is one second, so the label is always
        // mid-fade. The final true makes the fade ignore Time.timeScale.
        if ( coolDown <= 0.0f )
        {
            // Fade the text from one alpha state to the next.
            text.CrossFadeAlpha( nextState, 1.0f, true );

            // A second gap is required at the minimum before changing fade states.
            coolDown = 1.0f;

            // Progress state.
            nextState = ( nextState == 1.0f ? 0.0f : 1.0f );
        }
    }
}

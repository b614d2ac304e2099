/*
 * Animates a localized loading label by cycling it through zero to three trailing dots, one step
 * every 0.4 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILoadingText : MonoBehaviour {
    private float cooldown = 0;
    private List<string> texts = new List<string>();
    private int currentIndex = 0;

    private float cooldownValue = 0.4f;

    private TextMesh textObject;

    // Use this for initialization
    void Start () {
        var text = Localization.localize("game.ui.loading");
        texts.Add(text);
        texts.Add(text +   ".");
        texts.Add(text +  "..");
        texts.Add(text + "...");
        textObject = gameObject.GetComponent<TextMesh>();
        textObject.text = string.Empty;
    }
	
	// Update is called once per frame
	void Update () {
        // cooldown starts at 0, so the first frame shows the plain text at once.
        if(cooldown <= 0)
        {
            nextText();
            cooldown = cooldownValue;
        }
        else
        {
            cooldown -= Time.deltaTime;
        }
    }

    void nextText()
    {
        // The modulo wraps back to the dot-less text after the three-dot text.
        textObject.text = texts[currentIndex % texts.Count];
        currentIndex ++;
    }
}

/*
 * Runs a how-to-play screen made of CanvasGroup panels: the next button cross-fades to the
 * following panel, and passing the last panel or pressing exit loads nextScreenName. Start also
 * runs the optional animation queue, starts music after 0.2 s and keeps audioSource alive across
 * scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIHowToPlayTutorial : MonoBehaviour
{

    public static string nextScreenName = LocationSelectionScreen.levelSelectionScreen;

    public Text descriptionText;
    public Text btnText;
    public Button btnExit;

    public CanvasGroup[] panels;

    int currentTextIndex = 0;
    public float fadeTime = 1f;

    public UIAnimationQueue animationQueue;
    public AudioSource audioSource;

    void Start()
    {
        if (animationQueue != null)
        {
            animationQueue.runTutorial();
        }

        Invoke("playMusic", 0.2f);

        DontDestroyOnLoad(audioSource.gameObject);
    }

    void playMusic()
    {
        AudioManager.Instance.CrossFadeMusic("Sounds/mus_game_tutorials");
    }

    /// <summary>
    /// Advances the index first; once it passes the last panel no fade runs and onButtonPressed
    /// finishes the screen.
    /// </summary>
    void setNextPanel()
    {
        currentTextIndex++;
        if (currentTextIndex >= panels.Length)
        {
            return;
        }
        CanvasGroup current = panels[currentTextIndex - 1];
        CanvasGroup next = panels[currentTextIndex];
        LeanTween.value(current.gameObject, 0, 1, fadeTime).setOnUpdate((float f) =>
        {
            current.alpha = 1 - f;
            next.alpha = f;
        });
    }

    public void onButtonPressed()
    {
        setNextPanel();

        // Pulses the NextButton of the panel just left; after the last panel this is panels[Length
        // - 1].
        LeanTween.scale(panels[currentTextIndex - 1].gameObject.FindChildByName("NextButton").gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.2f).setLoopPingPong().setEase(LeanTweenType.easeOutCubic).setRepeat(2);

        if (currentTextIndex >= panels.Length)
        {
            finishScreen();
        }
    }

    public void onExitButtonPressed()
    {
        LeanTween.scale(btnExit.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.3f).setLoopPingPong().setEase(LeanTweenType.easeInOutCirc).setRepeat(2).setOnComplete(finishScreen);
    }

    void finishScreen()
    {
        // Forces a garbage collection before loading the next scene by name.
        System.GC.Collect();
        Application.LoadLevel(nextScreenName);
    }
}

/*
 * Fades a background and a logo Image together. FadeIn and FadeOut each snap both alphas to the
 * tween's start value, activate the object, then tween a float. OnValueUpdate copies every tweened
 * value into both images' alpha. A caller may pass a callback and parameter that run when the
 * tween finishes. Start sets the initial active state and can begin with a FadeOut.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIFader : MonoBehaviour
{
    public GameObject m_Background;
    public GameObject m_Logo;
    /// <summary>
    /// FadeIn tweens from m_FadeOutAlpha to m_FadeInAlpha, and FadeOut does the reverse, so with
    /// defaults 1 and 0 FadeIn goes from opaque to clear.
    /// </summary>
    public float m_FadeOutAlpha = 1f;
    public float m_FadeInAlpha;
    public float m_FadeInSecs = 1f;
    public float m_FadeOutSecs = 1f;
    public bool m_StartActive;
    public bool startFadingIn;

    void Start()
	{
		this.gameObject.SetActive(m_StartActive);

        if (startFadingIn)
        {
			FadeOut(null, null);
		}
    }

    public void FadeIn(Action<object> onComplete, object onCompleteParam)
    {
		Image imgBG = this.m_Background.GetComponent<Image>();
		// Snapping to the start alpha before activation makes the object appear at the tween's
		// starting opacity, not its last one.
		Color colorBG = new Color(imgBG.color.r, imgBG.color.g, imgBG.color.b, m_FadeOutAlpha);
		imgBG.color = colorBG;
		
		Image imgLogo = this.m_Logo.GetComponent<Image>();
		Color colorLogo = new Color(imgLogo.color.r, imgLogo.color.g, imgLogo.color.b, m_FadeOutAlpha);
		imgLogo.color = colorLogo;

		this.gameObject.SetActive(true);

	    var tween = (LeanTween.value(this.m_Background.gameObject, m_FadeOutAlpha, m_FadeInAlpha, m_FadeInSecs)).setOnUpdate(OnValueUpdate);

	    if (tween != null && onComplete != null)
	    {
	        tween.setOnComplete(onComplete).setOnCompleteParam(onCompleteParam);
	    }

	}

	public void FadeOut(Action<object> onComplete, object onCompleteParam)
	{
		Image imgBG = this.m_Background.GetComponent<Image>();
		Color colorBG = new Color(imgBG.color.r, imgBG.color.g, imgBG.color.b, m_FadeInAlpha);
		imgBG.color = colorBG;
		
		Image imgLogo = this.m_Logo.GetComponent<Image>();
		Color colorLogo = new Color(imgLogo.color.r, imgLogo.color.g, imgLogo.color.b, m_FadeInAlpha);
		imgLogo.color = colorLogo;
		
		this.gameObject.SetActive(true);

		var tween = (LeanTween.value(this.m_Background.gameObject, m_FadeInAlpha, m_FadeOutAlpha, m_FadeOutSecs)).setOnUpdate(OnValueUpdate);

		if (tween != null && onComplete != null)
		{
		    tween.setOnComplete(onComplete).setOnCompleteParam(onCompleteParam);
		}
	}

    /// <summary>
    /// Keeps each image's RGB and replaces only alpha.
    /// </summary>
    void OnValueUpdate(float value)
    {
		Image imgBG = this.m_Background.GetComponent<Image>();
		Color colorBG = new Color(imgBG.color.r, imgBG.color.g, imgBG.color.b, value);
		imgBG.color = colorBG;

		
		Image imgLogo = this.m_Logo.GetComponent<Image>();
		Color colorLogo = new Color(imgLogo.color.r, imgLogo.color.g, imgLogo.color.b, value);
		imgLogo.color = colorLogo;
	}
}

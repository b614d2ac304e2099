/*
 * Plays a one-shot hint: the mark appears at startPosition, fades in, then shrinks while flying to
 * targetPosition, fades out and deactivates itself. Empty LeanTween value tweens act as delays, so
 * the fade-in starts at 1.5 s and the flight at 3 s. Outside "en", the child LocAlt text is shown
 * and faded instead of this object's Image, while additionalImage, if set, fades alongside either.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingStoreExclamationMark : MonoBehaviour
{
	public RectTransform targetPosition;
    public Image additionalImage;

    private Vector3 initialScale;
    private bool initialScaleStored;

    public void startAnimation(Vector3 startPosition)
	{
		// Stays null for English, which is how both fade callbacks choose between the Image and
		// the LocAlt text.
		Text locAltText = null;
		if (Localization.currentLanguage != "en")
		{
			locAltText = GameObjectExtensions.FindChildByName(base.gameObject, "LocAlt").GetComponent<Text>();
			locAltText.gameObject.SetActive(true);
		}
		// Captured only on the first call, so a replay restores the original scale after the
		// previous run shrank it to zero.
		if (!initialScaleStored)
		{
			initialScale = base.transform.localScale;
			initialScaleStored = true;
		}
		base.transform.localScale = initialScale;
		base.transform.position = startPosition;
		base.gameObject.SetActive(true);
		Image img = GetComponent<Image>();
		LeanTween.value(base.gameObject, 0f, 1f, 1.5f).setOnComplete((System.Action)delegate
		{
			LeanTween.value(base.gameObject, 0f, 1f, 0.8f).setOnUpdate((System.Action<float>)delegate(float f)
			{
				if (locAltText == null)
				{
					img.color = img.color.withAlpha(f);
				}
				else
				{
					locAltText.color = locAltText.color.withAlpha(f);
				}
                if (additionalImage != null)
                {
                    additionalImage.color = additionalImage.color.withAlpha(f);
                }
			});
		});
		// At 3 s the flight starts; one second later the 0.8 s fade to zero begins, and the object
		// is hidden at about 4.8 s.
		LeanTween.value(base.gameObject, 0f, 1f, 3f).setOnComplete((System.Action)delegate
		{
			LeanTween.scale(base.gameObject, Vector3.zero, 1.9f);
			LeanTween.move(base.gameObject, targetPosition.position, 1.8f).setEase(LeanTweenType.easeInOutCubic);
			LeanTween.value(base.gameObject, 0f, 1f, 1f).setOnComplete((System.Action)delegate
			{
				LeanTween.value(base.gameObject, 1f, 0f, 0.8f).setEase(LeanTweenType.easeInOutSine).setOnUpdate((System.Action<float>)delegate(float f)
				{
					if (locAltText == null)
					{
						img.color = img.color.withAlpha(f);
					}
					else
					{
						locAltText.color = locAltText.color.withAlpha(f);
					}
                    if (additionalImage != null)
                    {
                        additionalImage.color = additionalImage.color.withAlpha(f);
                    }
                }).setOnComplete((System.Action)delegate
                {
                    base.gameObject.SetActive(false);
                });
            });
		});
	}
}

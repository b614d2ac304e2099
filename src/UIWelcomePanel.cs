/*
 * Shows the panel, waits 0.7 seconds and fills in the localized greeting with the current profile
 * name. It then fades the canvas group in and back out with 2.1-second ping-pong tweens and hides
 * the panel six seconds after the text is set.
 */
using UnityEngine;

public class UIWelcomePanel : MonoBehaviour
{
	public UnityEngine.UI.Text text;

	public void triggerPanel()
	{
		gameObject.SetActive(true);

		CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;

		PromisedLeanTween.waitForSeconds(0.7f).Then(() =>
		{
			text.text = Localization.localize("game.ui.welcome").Replace("{{name}}", Profiles.getCurrentProfileName()) + "!";

			LeanTween.value(canvasGroup.gameObject, 0f, 1f, 2.1f)
				.setEase(LeanTweenType.easeInOutSine)
				.setLoopPingPong()
				.setRepeat(2)
				.setOnUpdate((float f) =>
				{
					canvasGroup.alpha = f;
				});


			PromisedLeanTween.waitForSeconds(6f).Then(() =>
			{
				gameObject.SetActive(false);
			});
		});
	}
}

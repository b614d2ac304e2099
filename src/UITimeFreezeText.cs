/*
 * Plays a pop-in effect on a sprite. It grows from zero scale at the local origin toward
 * targetScale and targetPosition while fading in, then fades to 0.3 alpha over three seconds,
 * hides itself and returns to its first recorded position.
 */
using UnityEngine;

public class UITimeFreezeText : MonoBehaviour
{
	private Vector3 startPos = Vector3.zero;

	public Vector3 targetScale;
	public Vector3 targetPosition;


    public void startAnimation()
    {
		// Zero means "not yet recorded", so the first call captures the resting position.
		if(startPos == Vector3.zero)
			startPos = transform.localPosition;
		
		SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
		
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.zero;
		
		// Stopping earlier tweens first keeps an old completion callback from hiding a restarted
		// effect.
		LeanTween.cancel(gameObject);
		
		gameObject.SetActive(true);
		
		LeanTween.scale(gameObject, targetScale, .75f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.moveLocal(gameObject, targetPosition, 1.5f).setEase(LeanTweenType.easeOutCubic);
		LeanTween.value(gameObject, 0, 1f, .75f)
			.setOnUpdate((float f) => { sr.color = sr.color.withAlpha(f); } )
			.setOnComplete(() =>
			{
				LeanTween.value(gameObject, 1f, 0.3f, 3f)
					.setOnUpdate((float f) => { sr.color = sr.color.withAlpha(f); } )
					.setOnComplete(() =>
					{
						transform.localPosition = startPos;
						gameObject.SetActive(false);
					});
			});
    }
}

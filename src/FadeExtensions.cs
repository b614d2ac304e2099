/*
 * Tweens the alpha of each listed object between 0 and 1 over slideTime, writing to an Image, else
 * a SpriteRenderer, else a CanvasGroup. With waitForAnimationToFinish set, the item finishes when
 * a tween completes; otherwise it finishes right away.
 */
using UnityEngine;
using UnityEngine.UI;

public static class FadeExtensions
{
	public static void doFade(this AnimationQueueItem source)
	{
		float a = 0;
		float b = 1;
		
		//wait, are we fading out or fading in?
		if(source.imageFadeType == FadeType.FadeOut)
		{
			a = 1;
			b = 0;
		}
		
		
		for(int i = 0; i < source.imagesForFading.Length; i ++)
		{
			GameObject img = source.imagesForFading[i];

			if(img == null)
			{
				Debug.LogWarning("[Fade] has an empty slot!");
				continue;
			}

			LeanTween.value(img.gameObject, a, b, source.slideTime)
				.setOnUpdate((float f) => 
				{
					// When the tween value is exactly 0, the object is activated for a fade-in or
					// deactivated for a fade-out.
					if(f == 0)
					{
						if(source.imageFadeType == FadeType.FadeIn)
						{
							img.gameObject.SetActive(true);
						}
						else if(source.imageFadeType == FadeType.FadeOut)
						{
							img.gameObject.SetActive(false);
						}

					}

					if(img.GetComponent<Image>() != null)
					{
						Color col = img.GetComponent<Image>().color;
						col.a = f;
						img.GetComponent<Image>().color = col;
					}
					else if(img.GetComponent<SpriteRenderer>() != null)
					{
						Color col = img.GetComponent<SpriteRenderer>().color;
						col.a = f;
						img.GetComponent<SpriteRenderer>().color = col;
						
					}
					else if(img.GetComponent<CanvasGroup>() != null)
					{
						CanvasGroup gr = img.GetComponent<CanvasGroup>();
						gr.alpha = f;
					}
				})
					.setOnComplete((object o) => 
				{
					// Every tween sets finished on completion, and since all share slideTime, the
					// first one to end releases the queue.
					if(source.waitForAnimationToFinish)
					{
						source.finished = true;
					}


				});
		}
		
		
		if(!source.waitForAnimationToFinish)
		{
			source.finished = true;
		}
	}
}

/*
 * Plays one slide step from an animation queue on a slideable panel and decides when the queue
 * item counts as finished. The step picks the two end positions from the slide type, then tweens
 * the panel's position from 0 to 1. The item's finished flag is set either right away, after a
 * separate wait, or from the tween's completion, depending on waitForAnimationToFinish and
 * additionalWaitTime.
 */
using System;
using UnityEngine;

public static class SlideExtension
{
	public static void doSlide(this AnimationQueueItem source)
	{
		// Without a panel the item is marked finished at once, so the queue can move on instead of
		// stalling.
		if (source.slideObject == null)
		{
			Debug.LogError("[Slide] object not set!");
			source.finished = true;
			return;
		}
		// The tween drives animatablePosition from 0 to 1, which moves the panel from
		// positionAtZero to positionAtOne. "In" slides go from an edge to Center and "Out" slides
		// go from Center to an edge. Any type not matched below keeps the panel's earlier end
		// positions.
		source.slideObject.animatablePosition = 0f;
		switch (source.slideType)
		{
		case SlideType.InFromBottom:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Down;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Center;
			break;
		case SlideType.InFromLeft:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Left;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Center;
			break;
		case SlideType.InFromRight:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Right;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Center;
			break;
		case SlideType.InFromTop:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Up;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Center;
			break;
		case SlideType.OutToBottom:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Center;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Down;
			break;
		case SlideType.OutToLeft:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Center;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Left;
			break;
		case SlideType.OutToRight:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Center;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Right;
			break;
		case SlideType.OutToTop:
			source.slideObject.positionAtZero = UISlideablePanel.Position.Center;
			source.slideObject.positionAtOne = UISlideablePanel.Position.Up;
			break;
		}
		LeanTween.value(source.slideObject.gameObject, 0f, 1f, source.slideTime).setOnUpdate(delegate(float f)
		{
			source.slideObject.animatablePosition = f;
		}).setEase(source.slideEaseType)
			.setOnComplete((Action<object>)delegate
			{
				// With waitForAnimationToFinish set and additionalWaitTime 0.5, finished turns
				// true 0.5 s after the slide ends.
				if (source.additionalWaitTime > 0f)
				{
					LeanTween.value(source.slideObject.gameObject, 0f, 1f, source.additionalWaitTime).setOnComplete((Action<object>)delegate
					{
						source.finished = true;
					});
				}
				else if (source.waitForAnimationToFinish)
				{
					source.finished = true;
				}
			});
		// Without waiting for the slide, the item finishes now when there is no extra wait. With
		// an extra wait, it finishes additionalWaitTime after the slide starts, running in
		// parallel with the slide.
		if (!source.waitForAnimationToFinish && source.additionalWaitTime == 0f)
		{
			source.finished = true;
		}
		else if (!source.waitForAnimationToFinish && source.additionalWaitTime > 0f)
		{
			LeanTween.value(source.slideObject.gameObject, 0f, 1f, source.additionalWaitTime).setOnComplete((Action<object>)delegate
			{
				source.finished = true;
			});
		}
	}
}

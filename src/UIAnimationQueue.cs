/*
 * Runs a list of AnimationQueueItems in order from Update. Each frame it waits while the current
 * item is unfinished, then runs the next enabled item; a disabled item only uses up one frame.
 * runTutorial starts or restarts the queue and stopTutorial halts it. At the end, the queue either
 * loops or posts TutorialFinishedEvent and calls an optional completion callback. goToItemInQueue
 * sets a pending jump that Update resolves by searching forward for a matching description, and
 * the button handlers finish a waiting item and pass presses down to child queues.
 */
using System;


using UnityEngine;

public class UIAnimationQueue : MonoBehaviour
{
	public AnimationQueueItem[] animationItems = new AnimationQueueItem[0];
	/// <summary>
	/// -1 while idle; otherwise the index of the item Update runs next.
	/// </summary>
	private int nextIndex = -1;
	public TutorialType tutorialType;

	public bool pauseGameWhilePlaying;

	public bool runAtGameStart;
	public bool loopQueue;

	private bool isRunning;
	private AnimationQueueItem currentAnimationItem;

	/// <summary>
	/// Only the callback overload of runTutorial sets these, and they stay set for later runs.
	/// </summary>
	private Action<AnimationQueueItem> onComplete = null;
	private AnimationQueueItem obj = null;

	void Start ()
	{
	}

	/// <summary>
	/// Shared across all queues: once any queue has started, GameFirstStartIntroduction queues no
	/// longer start.
	/// </summary>
	public static bool mapIntroAlreadyShown = false;

	// Update is called once per frame
	void Update ()
	{
		// A pending jump abandons the current item even if it is unfinished.
		if(isRunning && currentAnimationItem != null && !currentAnimationItem.isFinished() && nameToGoTo != null)
		{
			currentAnimationItem = null;
		}

		if(!isRunning || (currentAnimationItem != null && !currentAnimationItem.isFinished()))
			return;
		
		
		if(nextIndex >= animationItems.Length)
		{
			this.nextIndex = -1;
			this.isRunning = false;

			if(this.loopQueue)
				this.runTutorial();
			else
			{
				EventController.submitEvent(new TutorialFinishedEvent(this));

				if(this.onComplete != null)
					this.onComplete(obj);
			}
			return;
		}


		currentAnimationItem = this.animationItems[nextIndex];



		// The search starts at the current item and only moves forward, so an earlier target
		// throws. nextIndex ends one past the match and is stepped back; for example, jumping from
		// 2 to item 5 leaves it at 5, and the increment below makes it 6.
		if(nameToGoTo != null)
		{
			nextIndex ++;
			while(currentAnimationItem.description != nameToGoTo)
			{
				if(nextIndex >= this.animationItems.Length)
					throw new System.ApplicationException("wanted to jump to '" + this.nameToGoTo + "' but there is no such item named in this queue!");

				currentAnimationItem = this.animationItems[nextIndex++];
			}


			
			if(currentAnimationItem.description == nameToGoTo)
			{
				nameToGoTo = null;
				nextIndex --;
			}
		}

		if(!currentAnimationItem.disabled)
		{
			currentAnimationItem.run();
		}
		else
		{
			// A null current item lets the next Update move straight on.
			currentAnimationItem = null;
		}
		
		nextIndex ++;
	}

	public void runTutorial()
	{
		if(UIAnimationQueue.mapIntroAlreadyShown && this.tutorialType == TutorialType.GameFirstStartIntroduction)
			return;

		UIAnimationQueue.mapIntroAlreadyShown = true;

		this.isRunning = true;
		// Restarts from the first item even if the queue is already running.
		this.nextIndex = 0;
		this.currentAnimationItem = null;

		if(this.pauseGameWhilePlaying)
		{
			EventController.submitEvent(new PauseGameEvent(true, false));
		}
	}

	public void runTutorial(Action<AnimationQueueItem> onComplete, AnimationQueueItem obj)
	{
		this.onComplete = onComplete;
		this.obj = obj;

		this.runTutorial();
	}

	public void stopTutorial()
	{
		this.isRunning = false;
	}

	public void onNextButtonPressed(GameObject buttonToAnimate)
	{
		// Pulses the button to 0.85 scale and back with a ping-pong tween, then finishes the
		// waiting item.
		if(this.currentAnimationItem != null && 
		   this.currentAnimationItem.type == AnimationItemType.WaitForInteraction && 
		   this.currentAnimationItem.waitForInteractionType == InteractionType.WaitForNextButtonPress)
		{


			if(buttonToAnimate != null)
			{
				float timeToScaleButton = .1f;
				LeanTween.scale(buttonToAnimate, new Vector3(.85f, .85f, .85f), timeToScaleButton)
					.setEase(LeanTweenType.easeInOutSine)
						.setRepeat(2)
						.setLoopPingPong();
			}

			currentAnimationItem.finished = true;
		}

		// Presses are also passed to a waiting child queue, which recurses through any nested
		// children.
		if(currentAnimationItem != null && this.currentAnimationItem.childAnimation != null && 
		   this.currentAnimationItem.childAnimation.isWaitingForNextButtonPress())
		{
			if(buttonToAnimate != null)
			{
				float timeToScaleButton = .1f;
				LeanTween.scale(buttonToAnimate, new Vector3(.85f, .85f, .85f), timeToScaleButton)
					.setEase(LeanTweenType.easeInOutSine)
						.setRepeat(2)
						.setLoopPingPong();
			}

			this.currentAnimationItem.childAnimation.onNextButtonPressed(buttonToAnimate);
		}
	}

	private bool isWaitingForNextButtonPress()
	{
		// True when this queue, or any queue in its child chain, waits for the Next button.
		return this.currentAnimationItem != null &&
			((this.currentAnimationItem.type == AnimationItemType.WaitForInteraction && this.currentAnimationItem.waitForInteractionType == InteractionType.WaitForNextButtonPress) ||
				(
					this.currentAnimationItem.childAnimation != null &&
					this.currentAnimationItem.childAnimation.isWaitingForNextButtonPress()
				));
	}

	public void buttonPressed()
	{
		// Same as onNextButtonPressed, but for WaitForButtonPress items and without animating the
		// button.
		if(currentAnimationItem != null && 
		   currentAnimationItem.type == AnimationItemType.WaitForInteraction && 
		   currentAnimationItem.waitForInteractionType == InteractionType.WaitForButtonPress)
		{
			this.currentAnimationItem.finished = true;
		}
		
		if(this.currentAnimationItem != null && this.currentAnimationItem.childAnimation != null && this.currentAnimationItem.childAnimation.awaitingButtonPress())
		{
			this.currentAnimationItem.childAnimation.buttonPressed();
		}
	}

	public bool awaitingButtonPress()
	{
		
		return this.currentAnimationItem != null &&
			((this.currentAnimationItem.type == AnimationItemType.WaitForInteraction && this.currentAnimationItem.waitForInteractionType == InteractionType.WaitForButtonPress) ||
				(
					this.currentAnimationItem.childAnimation != null &&
					this.currentAnimationItem.childAnimation.awaitingButtonPress()
				));
	}

	public bool isCurrentlyRunning()
	{
		return this.isRunning;
	}

	public AnimationQueueItem getCurrentItem()
	{
		return this.currentAnimationItem;
	}

	/// <summary>
	/// Non-null means a jump is pending; Update clears it once the named item is found.
	/// </summary>
	private string nameToGoTo;
	public void goToItemInQueue(string nameToGoTo)
	{
		this.nameToGoTo = nameToGoTo;
	}
}

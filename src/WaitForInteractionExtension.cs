/// <summary>
/// Makes an animation queue item wait for a player action. Store waits put a callback into
/// UIStore's static fields, and the store later finishes the item. A next-button wait sets nothing
/// up here. Every other kind submits a StartRestrictedInteractionEvent for an area and power type,
/// then registers the item for five events. Their handlers finish the item or run the failure path.
/// finish marks the item done and removes all of its listeners, so the item stays registered until
/// then.
/// </summary>
public static class WaitForInteractionExtension
{
	public static void doWaitForInteraction(this AnimationQueueItem source)
	{
		if (source.waitForInteractionType == InteractionType.WaitForStoreItemSelected || source.waitForInteractionType == InteractionType.WaitForBuy || source.waitForInteractionType == InteractionType.WaitForSell)
		{
			switch (source.waitForInteractionType)
			{
			case InteractionType.WaitForStoreItemSelected:
				UIStore.waitForInteraction = source.waitForInteractionType;
				// For store item selection, endX carries the item number to wait for.
				UIStore.waitForStoreItemSelectedNo = source.endX;
				UIStore.waitInteractionCallback = finish;
				UIStore.waitInteractionCallbackParam = source;
				break;
			case InteractionType.WaitForBuy:
				UIStore.waitForInteraction = source.waitForInteractionType;
				UIStore.waitInteractionCallback = finish;
				UIStore.waitInteractionCallbackParam = source;
				break;
			case InteractionType.WaitForSell:
				UIStore.waitForInteraction = source.waitForInteractionType;
				UIStore.waitInteractionCallback = finish;
				UIStore.waitInteractionCallbackParam = source;
				break;
			}
			return;
		}
		if (source.waitForInteractionType == InteractionType.WaitForNextButtonPress)
		{
			return;
		}
		// With InteractionType.None, no restriction event is sent, but the item still registers
		// for the events below.
		startRestricted(source);
		EventController.register<UserInteractionRejectedEvent>(source);
		EventController.register<UserInteractionAcceptedEvent>(source);
		EventController.register<PowerActivatedEvent>(source);
		EventController.register<PowerCancelledEvent>(source);
		EventController.register<AwaitingNextPowerPhaseEvent>(source);
	}

	private static void startRestricted(AnimationQueueItem source)
	{
		if (source.waitForInteractionType == InteractionType.None)
		{
			return;
		}
		// Queue coordinates are 1-based and are shifted to 0-based. For example, startX 2 becomes
		// column 1.
		Area area = new Area(source.startX - 1, source.startY - 1, source.endX - 1, source.endY - 1);
		// Defaults to the power named on the item. Power-specific interaction kinds replace it
		// with their own power type.
		PowerType type = source.powerActivationWait;
		switch (source.waitForInteractionType)
		{
		case InteractionType.PowerSwitch:
			type = PowerType.SlidePuzzle;
			break;
		case InteractionType.PowerSlideRow:
			type = PowerType.SlideRow;
			break;
		case InteractionType.PowerSlideColumn:
			type = PowerType.SlideColumn;
			break;
		case InteractionType.PowerRotate2:
		case InteractionType.PowerRotate2Phase1:
			type = PowerType.Rotate2;
			break;
		case InteractionType.PowerRotate3:
		case InteractionType.PowerRotate3Phase1:
			type = PowerType.Rotate3;
			break;
		case InteractionType.PowerRotate4:
		case InteractionType.PowerRotate4Phase1:
			type = PowerType.Rotate4;
			break;
		case InteractionType.PowerFrenzy:
			type = PowerType.Frenzy;
			break;
		}
		EventController.submitEvent(new StartRestrictedInteractionEvent(area, source.waitForInteractionType, type));
	}

	private static void onRejected(this AnimationQueueItem source)
	{
		if (source.playWhenFailed != null)
		{
			if (source.restartAfterFailingAnimation)
			{
				// When restarting, the failure animation is given doWaitForInteraction and the
				// item, so the wait can be set up again. The item is not finished and keeps its
				// registrations.
				source.playWhenFailed.runTutorial(doWaitForInteraction, source);
			}
			else
			{
				source.playWhenFailed.runTutorial();
			}
			// Recorded so the queue can see which animation is running in place of the item.
			source.childAnimation = source.playWhenFailed;
		}
		else if (source.restartAfterFailingAnimation)
		{
			doWaitForInteraction(source);
		}
		else
		{
			finish(source);
		}
	}

	public static void onUserInteractionRejectedInternal(this AnimationQueueItem source, UserInteractionRejectedEvent e)
	{
		onRejected(source);
	}

	public static void onUserInteractionAcceptedInternal(this AnimationQueueItem source, UserInteractionAcceptedEvent e)
	{
		finish(source);
	}

	public static void onPowerActivatedInternal(this AnimationQueueItem source, PowerActivatedEvent e)
	{
		// Activating any other power, or waiting for a different interaction kind, leaves the item
		// waiting.
		if (source.waitForInteractionType == InteractionType.PowerActivation && source.powerActivationWait == e.type)
		{
			finish(source);
		}
	}

	public static void onPowerCancelledInternal(this AnimationQueueItem source, PowerCancelledEvent e)
	{
		// Cancelling a power is handled the same way as a rejected interaction.
		onRejected(source);
	}

	public static void onAwaitingNextPowerPhaseInternal(this AnimationQueueItem source, AwaitingNextPowerPhaseEvent e)
	{
		// The "slide-slide" phase only completes a slide-column phase-1 wait. The "rotate-rotate"
		// phase completes any rotate phase-1 wait.
		if ((e.action == "slide-slide" && source.waitForInteractionType == InteractionType.PowerSlideColumnPhase1) || (e.action == "rotate-rotate" && source.waitForInteractionType == InteractionType.PowerRotate2Phase1) || (e.action == "rotate-rotate" && source.waitForInteractionType == InteractionType.PowerRotate3Phase1) || (e.action == "rotate-rotate" && source.waitForInteractionType == InteractionType.PowerRotate4Phase1))
		{
			finish(source);
		}
	}

	private static void finish(AnimationQueueItem source)
	{
		source.finished = true;
		EventController.unregisterAll(source);
	}
}

/**
 * Submitted by power, that overrides the normal control mechanism.
 * e.g. column restriction.
 **/

public class StartRestrictedInteractionEvent : Event {

	/// <summary>
	/// Input is limited to allowedArea with the given interaction type while the power is active.
	/// </summary>
	public StartRestrictedInteractionEvent(Area allowedArea, InteractionType interactionType, PowerType type) {
		this.allowedArea = allowedArea;
		this.interactionType = interactionType;
		this.powerType = type;
	}

	public Area allowedArea { get ; private set ; }
	public InteractionType interactionType { get ; private set ; }
	public PowerType powerType { get; private set ; }
}

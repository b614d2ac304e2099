/**
 * submitted when a user tried to do an input that was legal
 * and is now processed.
 **/
public class UserInteractionAcceptedEvent : Event {
	/// <summary>
	/// Has no payload; only its type matters for dispatch.
	/// </summary>
	public UserInteractionAcceptedEvent() { }
}

/**
 * submitted when a user tried to do an input that was illegal
 * and is therefore rejected.
 **/
public class UserInteractionRejectedEvent : Event {

	/// <summary>
	/// Has no payload; only its type matters for dispatch.
	/// </summary>
	public UserInteractionRejectedEvent() { }
}

/**
 * Event used for restart buttons,
 * e.g. for on the post level screen.
 **/
public class RestartGameEvent : Event {

	/// <summary>
	/// Has no payload; only its type matters for dispatch.
	/// </summary>
	public RestartGameEvent() {}
}

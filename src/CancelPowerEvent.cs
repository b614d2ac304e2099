/// <summary>
/// Carries a power type to cancel; forceCancel is false when the second argument is omitted.
/// </summary>
public class CancelPowerEvent : Event {
	public CancelPowerEvent(PowerType type, bool forceCancel = false) {
		this.type = type;
		this.forceCancel = forceCancel;
	}

	public PowerType type { get ; private set; }
	public bool forceCancel { get; private set; }
}

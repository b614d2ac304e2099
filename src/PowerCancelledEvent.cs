/// <summary>
/// Carries one PowerType, fixed at construction and read through onPowerCancelled.
/// </summary>
public class PowerCancelledEvent : Event {
	
	public PowerCancelledEvent(PowerType type) {
		this.type = type;
	}
	
	public PowerType type {
		get;
		private set;
	}
}

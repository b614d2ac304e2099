/// <summary>
/// Carries one PowerType, fixed at construction and read through onPowerActivated.
/// </summary>
public class PowerActivatedEvent : Event {
	
	public PowerActivatedEvent(PowerType type) {
		this.type = type;
	}

	public PowerType type {
		get;
		private set;
	}
}

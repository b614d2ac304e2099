/// <summary>
/// Carries one PowerType, fixed at construction and read through onPowerFinished.
/// </summary>
public class PowerFinishedEvent : Event {
	
	public PowerFinishedEvent(PowerType type) {
		this.type = type;
	}
	
	public PowerType type {
		get;
		private set;
	}
}

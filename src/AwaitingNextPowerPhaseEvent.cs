/**
 * indicates that the controller is now waiting for the next power phase.
 * It is triggered by BaseActivatableFeature, to allow animations to be processed without being disturbed by an input lock.
 **/ 
public class AwaitingNextPowerPhaseEvent : Event {
	public AwaitingNextPowerPhaseEvent(PowerType type, string action) {
		this.type = type;
		this.action = action;
	}

	/// <summary>
	/// param stays 0 when the two-argument constructor is used.
	/// </summary>
	public AwaitingNextPowerPhaseEvent(PowerType type, string action, int param) {
		this.type = type;
		this.action = action;
		this.param = param;
	}

	public PowerType type { get ; private set; }
	public string action { get ; private set; }
	public int param { get ; private set; }
}

/**
 * submitted when a power's progress changed.
 **/
public class PowerProgressChangedEvent : Event {
	
	/// <summary>
	/// Arguments run new progress before old progress, so callers must keep that order; both values
	/// are stored unchanged.
	/// </summary>
	public PowerProgressChangedEvent(PowerType powerType, float newProgress, float oldProgress) {
		this.type = powerType;
		this.newProgress = newProgress;
		this.oldProgress = oldProgress;
	}
	
	public PowerType type {
		get;
		private set;
	}
	public float newProgress {
		get ;
		private set ;
	}
	public float oldProgress {
		get ;
		private set ;
	}
}

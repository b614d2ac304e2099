/// <summary>
/// Carries one elapsed-time float, fixed at construction and read-only afterwards.
/// </summary>
public class GameTimeUpdatedEvent : Event {
	public GameTimeUpdatedEvent(float timeElapsed) {
		this.timeElapsed = timeElapsed;
	}

	public float timeElapsed {
		get ;
		private set ;
	}
}

/**
 * level should be started
 **/
public class StartGameEvent : Event {

	/// <summary>
	/// Carries the level to start.
	/// </summary>
	public StartGameEvent(Level level) {
		this.level = level;
	}

	public Level level { get ; private set; }
}

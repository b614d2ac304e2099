/// <summary>
/// Carries the Level passed in, delivered through onPreGameStart.
/// </summary>
public class PreGameStartEvent : Event {

	public PreGameStartEvent(Level level) {
		this.level = level;
	}

	public Level level { get; private set; }
}

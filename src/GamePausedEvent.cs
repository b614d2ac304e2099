/// <summary>
/// Carries two flags, paused and openPauseMenu, both required and fixed at construction.
/// </summary>
public class GamePausedEvent : Event {

	public GamePausedEvent(bool paused, bool openPauseMenu) {
		this.paused = paused;
		this.openPauseMenu = openPauseMenu;
	}

	public bool paused {
		get ;
		private set ;
	}
	public bool openPauseMenu {
		get ;
		private set ;
	}
}

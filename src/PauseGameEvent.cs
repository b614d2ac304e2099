/// <summary>
/// Carries a pause request flag; openPauseMenu is false when the second argument is omitted.
/// </summary>
public class PauseGameEvent : Event {
	public PauseGameEvent(bool isPauseRequest, bool openPauseMenu = false) {
		this.isPauseRequest = isPauseRequest;
		this.openPauseMenu = openPauseMenu;
	}

	public bool isPauseRequest { get ; private set; }
	public bool openPauseMenu { get ; private set ; }
}

/**
 * Submitted when the prelevel was won.
 **/
public class PreGameWonEvent : Event {

	/// <summary>
	/// Carries the result of the prelevel that was won.
	/// </summary>
	public PreGameWonEvent(LevelInfo levelWinInfo) {
		this.levelWinInfo = levelWinInfo;
	}
	
	public LevelInfo levelWinInfo { get ; private set ; }
}

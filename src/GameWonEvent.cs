/// <summary>
/// Carries two LevelInfo objects, levelWinInfo then previousLevelInfo in constructor order; neither
/// is checked for null.
/// </summary>
public class GameWonEvent : Event {

	public GameWonEvent(LevelInfo levelWinInfo, LevelInfo previousLevelInfo) {
		this.levelWinInfo = levelWinInfo;
		this.previousLevelInfo = previousLevelInfo;
	}
	
	public LevelInfo levelWinInfo {
		get ;
		private set ;
	}
	public LevelInfo previousLevelInfo {
		get ;
		private set ;
	}
}

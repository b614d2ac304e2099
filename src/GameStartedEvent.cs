/// <summary>
/// Carries the board and level passed at construction, exposed as currentBoard and currentLevel.
/// </summary>
public class GameStartedEvent : Event {

	public GameStartedEvent(Board board, Level level) {
		this.currentBoard = board;
		this.currentLevel = level;
	}

	public Level currentLevel {
		get;
		private set;
	}

	public Board currentBoard {
		get;
		private set;
	}
}

/// <summary>
/// Carries a board and a level; the board is exposed as currentBoard.
/// </summary>
public class PreGameStartFinishedEvent : Event {

	public PreGameStartFinishedEvent(Board board, Level level) {
		this.currentBoard = board;
		this.level = level;
	}

	public Board currentBoard { get; private set; }
	public Level level { get ; private set; }
}

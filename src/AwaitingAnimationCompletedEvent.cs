/// <summary>
/// Carries one board position; GameModeController.spawnNewGem submits it for each gem it spawns.
/// </summary>
public class AwaitingAnimationCompletedEvent : Event {
	public AwaitingAnimationCompletedEvent(BoardPosition pos) {
		this.gemPos = pos;
	}
	public BoardPosition gemPos {
		get;
		private set;
	}
}

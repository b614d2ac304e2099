/// <summary>
/// Carries one board position, delivered to listeners through their onAnimationCompleted method.
/// </summary>
public class AnimationCompletedEvent : Event {
	public AnimationCompletedEvent(BoardPosition pos) {
		this.gemPos = pos;
	}
	public BoardPosition gemPos {
		get;
		private set;
	}
}

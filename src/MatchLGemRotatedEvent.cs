/// <summary>
/// Carries a board position and an isHorizontal flag, both fixed when the event is built.
/// </summary>
public class MatchLGemRotatedEvent : Event {

	public MatchLGemRotatedEvent(BoardPosition position, bool isHorizontal) {
		this.position = position;
		this.isHorizontal = isHorizontal;
	}

	public BoardPosition position { get ; private set; }
	public bool isHorizontal { get ; private set ; }
}

/// <summary>
/// Carries a star index, a horizontal position and an isActiveInitial flag, each set once in
/// constructor order.
/// </summary>
public class StarPositionUpdateEvent : Event {
	public StarPositionUpdateEvent(int starNo, float positionX, bool isActiveInitial) {
		this.starNo = starNo;
		this.positionX = positionX;
		this.isActiveInitial = isActiveInitial;
	}

	public int starNo { get ; private set ; }
	public float positionX { get ; private set ; }
	public bool isActiveInitial { get; private set ; }
}

/// <summary>
/// Carries a board area and an integer rotation angle, both fixed at construction.
/// </summary>
public class AreaRotatedEvent : Event {

	public AreaRotatedEvent(Area area, int angle) {
		this.area = area;
		this.angle = angle;
	}

	public Area area {
		get ;
		private set ;
	}
	public int angle {
		get ;
		private set ;
	}
}

/// <summary>
/// Carries an area and a slide offset; horizontal is true only when the area is wider than it is
/// tall.
/// </summary>
public class AreaSlidedEvent : Event {
	public AreaSlidedEvent(Area area, int offset) {
		this.area = area;
		this.offset = offset;
	}

	public Area area { get; private set; }
	public int offset { get; private set; }
	public bool horizontal { get { return area.width > area.height; } }
}

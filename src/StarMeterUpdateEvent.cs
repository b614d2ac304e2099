/**
 * indicate that the star meter has been updated.
 **/
public class StarMeterUpdateEvent : Event {
	/// <summary>
	/// Carries the old and new meter values.
	/// </summary>
	public StarMeterUpdateEvent(float newValue, float oldValue) {
		this.newValue = newValue;
		this.oldValue = oldValue;
	}
	public float newValue { get ; private set ; }
	public float oldValue { get ; private set ; }
}

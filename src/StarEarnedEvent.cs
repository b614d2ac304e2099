/// <summary>
/// Carries one integer star count, fixed at construction.
/// </summary>
public class StarEarnedEvent : Event {
	public StarEarnedEvent(int newStarCount) {
		this.newStarCount = newStarCount;
	}

	public int newStarCount { get ; private set ; }
}

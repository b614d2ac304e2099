/// <summary>
/// Carries the current star count as one integer, fixed at construction.
/// </summary>
public class StarLostEvent : Event {
	public StarLostEvent(int currentStarCount) {
		this.currentStarCount = currentStarCount;
	}
	
	public int currentStarCount { get ; private set ; }
}

/// <summary>
/// Carries a power name as a string, fixed at construction.
/// </summary>
public class PowerUnlockedEvent : Event {

	public PowerUnlockedEvent(string powername) {
		this.powername = powername;
	}
	public string powername { get; private set ; }
}

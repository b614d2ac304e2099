/// <summary>
/// Carries one PowerType, delivered through the listener's onInitialPowerPresentation method.
/// </summary>
public class InitialPowerPresentationEvent: Event {
	public InitialPowerPresentationEvent(PowerType type) {
		this.type = type;
	}

	public PowerType type { get; private set; }
}

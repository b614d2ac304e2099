/// <summary>
/// Carries no data; listeners receive it through their onPowerCompletedAnimations method.
/// </summary>
public class PowerCompletedAnimationsEvent : Event {

	public PowerCompletedAnimationsEvent() {

	}

}

/// <summary>
/// Listener that takes each PowerCompletedAnimationsEvent through onPowerCompletedAnimations.
/// </summary>
public interface PowerCompletedAnimationsEventListener : Listener
{
    void onPowerCompletedAnimations(PowerCompletedAnimationsEvent e);
}

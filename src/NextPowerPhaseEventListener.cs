/// <summary>
/// Listener that gets each NextPowerPhaseEvent through its onNextPowerPhase method.
/// </summary>
public interface NextPowerPhaseEventListener : Listener
{
    void onNextPowerPhase(NextPowerPhaseEvent e);
}

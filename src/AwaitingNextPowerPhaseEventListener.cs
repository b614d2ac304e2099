/// <summary>
/// Lets a registered listener receive each AwaitingNextPowerPhaseEvent through its handler.
/// </summary>
public interface AwaitingNextPowerPhaseEventListener : Listener
{
    void onAwaitingNextPowerPhase(AwaitingNextPowerPhaseEvent e);
}

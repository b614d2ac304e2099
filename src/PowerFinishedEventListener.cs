/// <summary>
/// Listener whose implementers get each PowerFinishedEvent through onPowerFinished.
/// </summary>
public interface PowerFinishedEventListener : Listener
{
    void onPowerFinished(PowerFinishedEvent e);
}

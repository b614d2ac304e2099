/// <summary>
/// Listener whose implementers get each PowerActivatedEvent through onPowerActivated.
/// </summary>
public interface PowerActivatedEventListener : Listener
{
    void onPowerActivated(PowerActivatedEvent e);
}

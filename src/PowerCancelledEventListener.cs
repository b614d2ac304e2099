/// <summary>
/// Listener whose implementers get each PowerCancelledEvent through onPowerCancelled.
/// </summary>
public interface PowerCancelledEventListener : Listener
{
    void onPowerCancelled(PowerCancelledEvent e);
}

/// <summary>
/// Listener that takes each PowerProgressChangedEvent through onPowerProgressChanged.
/// </summary>
public interface PowerProgressChangedEventListener : Listener
{
    void onPowerProgressChanged(PowerProgressChangedEvent e);
}

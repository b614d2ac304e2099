/// <summary>
/// Listener whose implementers get each PowerUnlockedEvent through onPowerUnlocked.
/// </summary>
public interface PowerUnlockedEventListener : Listener
{
    void onPowerUnlocked(PowerUnlockedEvent e);
}

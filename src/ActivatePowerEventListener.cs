/// <summary>
/// Lets a registered listener receive each ActivatePowerEvent through onActivatePower.
/// </summary>
public interface ActivatePowerEventListener : Listener
{
    void onActivatePower(ActivatePowerEvent e);
}

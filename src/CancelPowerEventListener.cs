/// <summary>
/// Lets a registered listener handle each CancelPowerEvent through onCancelPower.
/// </summary>
public interface CancelPowerEventListener : Listener
{
    void onCancelPower(CancelPowerEvent e);
}

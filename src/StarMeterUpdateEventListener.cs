/// <summary>
/// Listener whose implementers get each StarMeterUpdateEvent through onStarMeterUpdate.
/// </summary>
public interface StarMeterUpdateEventListener : Listener
{
    void onStarMeterUpdate(StarMeterUpdateEvent e);
}

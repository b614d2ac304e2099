/// <summary>
/// Lets a registered listener handle each GameTimeUpdatedEvent through onGameTimeUpdated.
/// </summary>
public interface GameTimeUpdatedEventListener : Listener
{
    void onGameTimeUpdated(GameTimeUpdatedEvent e);
}

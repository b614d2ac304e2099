/// <summary>
/// Lets a registered listener handle each GamePausedEvent through onGamePaused.
/// </summary>
public interface GamePausedEventListener : Listener
{
    void onGamePaused(GamePausedEvent e);
}

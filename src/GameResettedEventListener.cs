/// <summary>
/// Lets a registered listener handle each GameResettedEvent through onGameResetted.
/// </summary>
public interface GameResettedEventListener : Listener
{
    void onGameResetted(GameResettedEvent e);
}

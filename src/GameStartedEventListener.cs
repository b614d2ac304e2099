/// <summary>
/// UIBoard implements it to rebind its view to the new board.
/// </summary>
public interface GameStartedEventListener : Listener
{
    void onGameStarted(GameStartedEvent e);
}

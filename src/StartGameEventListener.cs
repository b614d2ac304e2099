/// <summary>
/// Listener whose implementers get each StartGameEvent through onStartGame.
/// </summary>
public interface StartGameEventListener : Listener
{
    void onStartGame(StartGameEvent e);
}

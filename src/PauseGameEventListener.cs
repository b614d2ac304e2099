/// <summary>
/// Listener whose implementers get each PauseGameEvent through onPauseGame.
/// </summary>
public interface PauseGameEventListener : Listener
{
    void onPauseGame(PauseGameEvent e);
}

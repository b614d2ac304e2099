/// <summary>
/// Listener whose implementers get each RestartGameEvent through onRestartGame.
/// </summary>
public interface RestartGameEventListener : Listener
{
    void onRestartGame(RestartGameEvent e);
}

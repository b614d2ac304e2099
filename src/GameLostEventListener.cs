/// <summary>
/// Lets a registered listener handle each GameLostEvent through onGameLost.
/// </summary>
public interface GameLostEventListener : Listener
{
    void onGameLost(GameLostEvent e);
}

/// <summary>
/// Lets a registered listener handle each GameWonEvent through onGameWon.
/// </summary>
public interface GameWonEventListener : Listener
{
    void onGameWon(GameWonEvent e);
}

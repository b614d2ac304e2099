/// <summary>
/// Listener that gets each MatchesClearedEvent through its onMatchesCleared method.
/// </summary>
public interface MatchesClearedEventListene : Listener
{
    void onMatchesCleared(MatchesClearedEvent e);
}

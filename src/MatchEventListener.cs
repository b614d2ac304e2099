/// <summary>
/// Listener whose implementers receive each MatchEvent through the onMatch callback.
/// </summary>
public interface MatchEventListener : Listener
{
    void onMatch(MatchEvent e);
}

/// <summary>
/// Listener that gets each MatchLGemRotatedEvent through its onMatchLGemRotated method.
/// </summary>
public interface MatchLGemRotatedEventListener : Listener
{
    void onMatchLGemRotated(MatchLGemRotatedEvent e);
}

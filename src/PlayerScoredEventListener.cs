/// <summary>
/// Listener whose implementers get each PlayerScoredEvent through onPlayerScored.
/// </summary>
public interface PlayerScoredEventListener : Listener
{
    void onPlayerScored(PlayerScoredEvent e);
}

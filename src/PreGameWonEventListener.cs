/// <summary>
/// Listener whose implementers get each PreGameWonEvent through onPreGameWon.
/// </summary>
public interface PreGameWonEventListener : Listener
{
    void onPreGameWon(PreGameWonEvent e);
}

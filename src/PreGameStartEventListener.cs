/// <summary>
/// Listener whose implementers get each PreGameStartEvent through onPreGameStart.
/// </summary>
public interface PreGameStartEventListener : Listener
{
    void onPreGameStart(PreGameStartEvent e);
}

/// <summary>
/// Listener that takes each PreGameStartFinishedEvent through onPreGameStartFinished.
/// </summary>
public interface PreGameStartFinishedEventListener : Listener
{
    void onPreGameStartFinished(PreGameStartFinishedEvent e);
}

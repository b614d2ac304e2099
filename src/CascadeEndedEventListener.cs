/// <summary>
/// Lets a registered listener handle each CascadeEndedEvent through onCascadeEnded.
/// </summary>
public interface CascadeEndedEventListener : Listener
{
    void onCascadeEnded(CascadeEndedEvent e);
}

/// <summary>
/// Lets a registered listener handle each CascadeStartedEvent through onCascadeStarted.
/// </summary>
public interface CascadeStartedEventListener : Listener
{
    void onCascadeStarted(CascadeStartedEvent e);
}

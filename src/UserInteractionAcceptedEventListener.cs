/// <summary>
/// Listener that takes each UserInteractionAcceptedEvent through onUserInteractionAccepted.
/// </summary>
public interface UserInteractionAcceptedEventListener : Listener
{
    void onUserInteractionAccepted(UserInteractionAcceptedEvent e);
}

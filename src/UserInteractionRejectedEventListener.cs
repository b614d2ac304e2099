/// <summary>
/// Listener that takes each UserInteractionRejectedEvent through onUserInteractionRejected.
/// </summary>
public interface UserInteractionRejectedEventListener : Listener
{
    void onUserInteractionRejected(UserInteractionRejectedEvent e);
}

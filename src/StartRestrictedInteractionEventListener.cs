/// <summary>
/// Listener that takes each StartRestrictedInteractionEvent through onStartRestrictedInteraction.
/// </summary>
public interface StartRestrictedInteractionEventListener : Listener
{
    void onStartRestrictedInteraction(StartRestrictedInteractionEvent e);
}

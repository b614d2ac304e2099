/// <summary>
/// UIBoard implements it to animate fallen and newly created gems.
/// </summary>
public interface GemFallenOrCreatedEventListener : Listener
{
    void onGemFallenOrCreated(GemFallenOrCreatedEvent e);
}

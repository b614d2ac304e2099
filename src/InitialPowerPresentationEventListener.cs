/// <summary>
/// Lets a registered listener handle each InitialPowerPresentationEvent through its handler.
/// </summary>
public interface InitialPowerPresentationEventListener : Listener
{
    void onInitialPowerPresentation(InitialPowerPresentationEvent e);
}

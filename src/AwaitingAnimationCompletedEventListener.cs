/// <summary>
/// Receives AwaitingAnimationCompletedEvent, which UIBoard submits before moving swapped gems.
/// </summary>
public interface AwaitingAnimationCompletedEventListener : Listener
{
    void onAwaitingAnimationCompleted(AwaitingAnimationCompletedEvent e);
}

/// <summary>
/// Receives AnimationCompletedEvent, which UIBoard submits to end a cell's wait.
/// </summary>
public interface AnimationCompletedEventListener : Listener
{
    void onAnimationCompleted(AnimationCompletedEvent e);
}

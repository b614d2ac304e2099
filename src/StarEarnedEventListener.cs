/// <summary>
/// Lets a registered listener handle each StarEarnedEvent through onStarEarned.
/// </summary>
public interface StarEarnedEventListener : Listener
{
    void onStarEarned(StarEarnedEvent e);
}

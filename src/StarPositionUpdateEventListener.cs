/// <summary>
/// Listener that takes each StarPositionUpdateEvent through onStarPositionUpdate.
/// </summary>
public interface StarPositionUpdateEventListener : Listener
{
    void onStarPositionUpdate(StarPositionUpdateEvent e);
}

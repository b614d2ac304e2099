/// <summary>
/// UIBoard implements it to move tiles and gems after rotations.
/// </summary>
public interface AreaRotatedEventListener : Listener
{
    void onAreaRotated(AreaRotatedEvent e);
}

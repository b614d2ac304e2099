/// <summary>
/// UIBoard implements it to move tiles and gems after slides.
/// </summary>
public interface AreaSlidedEventListener : Listener
{
    void onAreaSlided(AreaSlidedEvent e);
}

/// <summary>
/// Listener whose implementers get each TileStateChangedEvent through onTileStateChanged.
/// </summary>
public interface TileStateChangedEventListener : Listener
{
    void onTileStateChanged(TileStateChangedEvent e);
}

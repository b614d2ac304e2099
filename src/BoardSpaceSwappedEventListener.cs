/// <summary>
/// UIBoard implements it to move two swapped spaces' tiles home.
/// </summary>
public interface BoardSpaceSwappedEventListener : Listener
{
    void onBoardSpaceSwapped(BoardSpaceSwappedEvent e);
}

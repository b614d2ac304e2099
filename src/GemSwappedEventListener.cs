/// <summary>
/// UIBoard implements it to move both swapped gems into each other's cells.
/// </summary>
public interface GemSwappedEventListener : Listener
{
    void onGemSwapped(GemSwappedEvent e);
}

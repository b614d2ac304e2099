/// <summary>
/// Listener whose implementers receive each KeyUsedEvent through onKeyUsed.
/// </summary>
public interface KeyUsedEventListener : Listener
{
    void onKeyUsed(KeyUsedEvent e);
}

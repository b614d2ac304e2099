/// <summary>
/// Lets a registered listener handle each FailSwapEvent through onFailSwap.
/// </summary>
public interface FailSwapEventListener : Listener
{
    void onFailSwap(FailSwapEvent e);
}

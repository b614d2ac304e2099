/// <summary>
/// Listener whose implementers get each SingleGemBreakEvent through onSingleGemBreak.
/// </summary>
public interface SingleGemBreakEventListener : Listener
{
    void onSingleGemBreak(SingleGemBreakEvent e);
}

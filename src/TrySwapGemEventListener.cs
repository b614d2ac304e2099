/// <summary>
/// Listener whose implementers get each TrySwapGemEvent through onTrySwapGem.
/// </summary>
public interface TrySwapGemEventListener : Listener
{
    void onTrySwapGem(TrySwapGemEvent e);
}

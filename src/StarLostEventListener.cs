/// <summary>
/// Listener whose implementers get each StarLostEvent through onStarLost.
/// </summary>
public interface StarLostEventListener : Listener
{
    void onStarLost(StarLostEvent e);
}

/// <summary>
/// Listener that adds parameterless initialize and onUpdate methods for implementers.
/// </summary>
public interface StarController : Listener
{
    void initialize();
    void onUpdate();
}

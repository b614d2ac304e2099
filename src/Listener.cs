/// <summary>
/// Marker for everything that registers with the EventController; the handlers are found by name
/// (see Event.notify).
/// </summary>
public interface Listener
{
}

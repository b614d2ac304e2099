/// <summary>
/// Carries no data; listeners receive it through their onCascadeEnded method.
/// </summary>
public class CascadeEndedEvent : Event {
  public CascadeEndedEvent() {}
}

/// <summary>
/// Carries no data; listeners receive it through their onCascadeStarted method.
/// </summary>
public class CascadeStartedEvent : Event {
  public CascadeStartedEvent() {}
}

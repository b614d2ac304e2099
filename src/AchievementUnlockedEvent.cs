/**
 * submitted when the an achievement was unlocked.
 */
public class AchievementUnlockedEvent : Event {
  /// <summary>
  /// Carries the id of the achievement that was unlocked.
  /// </summary>
  public AchievementUnlockedEvent(string id) {
    this.id = id;
  }
  public string id { get; private set;}
}

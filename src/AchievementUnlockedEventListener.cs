/// <summary>
/// Marker-derived contract for objects that react to an AchievementUnlockedEvent.
/// </summary>
public interface AchievementUnlockedEventListener : Listener
{
    void onAchievementUnlocked(AchievementUnlockedEvent e);
}

/// <summary>
/// Where achievements are kept: the local storage provider, or a platform service.
/// </summary>
public interface AchievementProvider
{
    void reveal(Achievement achievement);
    void unlock(Achievement achievement);
    void increment(Achievement achievement);
    AchievementResult load();
}

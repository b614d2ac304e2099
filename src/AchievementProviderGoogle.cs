/*
 * Acts as an achievement provider that cannot act: reveal, unlock and increment throw
 * NotSupportedException, and load reports NetworkError_NoData with an empty achievement list.
 */
using System;

public class AchievementProviderGoogle : AchievementProvider
{
    public void reveal(Achievement achievement)
    {
        throw new NotSupportedException();
    }

    public void unlock(Achievement achievement)
    {
        throw new NotSupportedException();
    }

    public void increment(Achievement achievement)
    {
        throw new NotSupportedException();
    }

    public AchievementResult load()
    {
        return new AchievementResult(AchievementResult.StatusCode.NetworkError_NoData, null);
    }
}

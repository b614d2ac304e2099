/*
 * Pairs a provider's status code with the achievements it returned.
 */
using System.Collections.Generic;

public class AchievementResult
{
	
    public enum StatusCode
    {
        Ok,
        NetworkError_NoData,
        NetworkError_StaleDate,
        OtherError
    }

    public AchievementResult(AchievementResult.StatusCode status, List<Achievement> achievements)
    {
        this.status = status;
        // A null argument yields an empty list; otherwise the entries are copied, so changing the
        // caller's list later has no effect here.
        this.achievements = new List<Achievement>();
        if(achievements != null)
            this.achievements.AddRange(achievements);
    }

    public AchievementResult.StatusCode status { get; private set; }
    public List<Achievement> achievements { get; private set; }

}

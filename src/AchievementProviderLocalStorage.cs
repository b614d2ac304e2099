/*
 * Stores achievement progress for each player profile in a SimpleDB table named "achievements",
 * with one row of five strings per achievement keyed by provider id. Each operation opens the
 * database for the active profile and finds or creates the achievement's row from the passed
 * object. It then edits the row and the object together and hands the table back through
 * updateTable. Reveal, unlock and increment share the same find-or-insert step, and load reads
 * every row back into Achievement objects.
 */
using System.Collections.Generic;

public class AchievementProviderLocalStorage : AchievementProvider
{

    /// <summary>
    /// Column indexes into a row; they must match the order of the array written by addRow in each
    /// method below.
    /// </summary>
    private const int COLUMN_ProviderId = 0;
    private const int COLUMN_State = 1;
    private const int COLUMN_Type = 2;
    private const int COLUMN_CurSteps = 3;
    private const int COLUMN_TotalSteps = 4;

    /// <summary>
    /// Replaced by a fresh instance at the start of every method, so no database state carries over
    /// between calls.
    /// </summary>
    private SimpleDB database = new PlayerPrefsSimpleDBImpl();

    public void reveal(Achievement achievement)
    {
        database = new PlayerPrefsSimpleDBImpl();
        database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        DBTable table = database.getTable("achievements");
        DBRow row = table.getRows().first(r => r[COLUMN_ProviderId] == achievement.providerId);
        if (row == null)
        {
            // With no stored row yet, a row built from the object's current values is inserted and
            // looked up again to get an editable DBRow.
            table.addRow(new string[] { achievement.providerId, achievement.state.ToString(), achievement.type.ToString(), achievement.currentSteps + "", achievement.totalSteps + "" });
            row = table.getRows().first(r => r[COLUMN_ProviderId] == achievement.providerId);
        }
        Achievement.State state = AchievementStateExtensions.fromString(row[COLUMN_State]);
        // Only a Hidden achievement changes; Revealed or Unlocked rows are left as they are.
        if (state == Achievement.State.Hidden)
        {
            row[COLUMN_State] = Achievement.State.Revealed.ToString();
            achievement.state = Achievement.State.Revealed;
        }
        database.updateTable(table);
    }

    public void unlock(Achievement achievement)
    {
        database = new PlayerPrefsSimpleDBImpl();
        database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        DBTable table = database.getTable("achievements");
        DBRow row = table.getRows().first(r => r[COLUMN_ProviderId] == achievement.providerId);
        if (row == null)
        {
            table.addRow(new string[] { achievement.providerId, achievement.state.ToString(), achievement.type.ToString(), achievement.currentSteps + "", achievement.totalSteps + "" });
            row = table.getRows().first(r => r[COLUMN_ProviderId] == achievement.providerId);
        }
        achievement.state = Achievement.State.Unlocked;
        row[COLUMN_State] = achievement.state.ToString();
        // Unlocking also fills progress, so a row at 3 of 5 steps becomes 5 of 5.
        row[COLUMN_CurSteps] = row[COLUMN_TotalSteps];
        database.updateTable(table);
    }

    public void increment(Achievement achievement)
    {
        database = new PlayerPrefsSimpleDBImpl();
        database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        DBTable table = database.getTable("achievements");
        DBRow row = table.getRows().first(r => r[COLUMN_ProviderId] == achievement.providerId);
        if (row == null)
        {
            table.addRow(new string[] { achievement.providerId, achievement.state.ToString(), achievement.type.ToString(), achievement.currentSteps + "", achievement.totalSteps + "" });
            row = table.getRows().first(r => r[COLUMN_ProviderId] == achievement.providerId);

        }

        // Steps are stored as text, so they are parsed, bumped and written back; for example "4"
        // with total "5" becomes "5", which meets the total and unlocks. int.Parse throws if a
        // column isn't numeric.
        row[COLUMN_CurSteps] = (int.Parse(row[COLUMN_CurSteps]) + 1) + "";
        achievement.currentSteps = int.Parse(row[COLUMN_CurSteps]);
        if (int.Parse(row[COLUMN_CurSteps]) >= int.Parse(row[COLUMN_TotalSteps]))
        {
            achievement.state = Achievement.State.Unlocked;
            row[COLUMN_State] = achievement.state.ToString();
        }
        database.updateTable(table);
    }

    public AchievementResult load()
    {
        List<Achievement> achievements = new List<Achievement>();

        database = new PlayerPrefsSimpleDBImpl();
        database.setDatabase("_profile" + Profiles.currentActiveProfileIndex);
        DBTable table = database.getTable("achievements");

        // An empty table gives Ok with an empty list; an unknown Type name makes Enum.Parse throw.
        table.getRows().forEach(row => {
            // Only id, state, type and steps are stored, so the title fields hold "?".
            Achievement achievement = new Achievement("?", row[COLUMN_ProviderId], "?", "?",  AchievementStateExtensions.fromString(row[COLUMN_State]), (Achievement.Type)System.Enum.Parse(typeof(Achievement.Type), row[COLUMN_Type]), int.Parse(row[COLUMN_TotalSteps]), int.Parse(row[COLUMN_CurSteps]), false);
            achievements.Add(achievement);
        });

        return new AchievementResult(AchievementResult.StatusCode.Ok, achievements);
    }
}

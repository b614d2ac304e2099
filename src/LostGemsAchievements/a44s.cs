/*
 * Unlocks after four matches of exactly four gems within four seconds, keeping their times in a
 * queue that forms a sliding window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostGemsAchievements
{
    public class a44s : Achievement, MatchEventListener
    {
        private Queue<float> timeWindow = new Queue<float>();
        private const float timeWindowInSeconds = 4f;
        private const int matchesNeeded = 4;

        private bool ignoreFutureEvents;

        public a44s() : base("achievement.44s", "achievement.44s", "@achievement.44s.title@", "@achievement.44s.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
        {
        }

        public override void initialize()
        {
            base.initialize();
            EventController.register<MatchEvent>(this);
        }

        public override void deinitialize()
        {
            base.deinitialize();
            EventController.unregisterAll(this);
        }

        public void onMatch(MatchEvent e)
        {
            if (ignoreFutureEvents)
                return;

            if (e.affectedGems.Count == 4)
                timeWindow.Enqueue(Time.time);

            // Stamps older than four seconds are dropped on every match, even one of another size;
            // a stamp exactly four seconds old stays.
            while (timeWindow.Count != 0 && timeWindow.Peek() < Time.time - timeWindowInSeconds)
                timeWindow.Dequeue();

            // For example, four-gem matches at 10.0, 11.5, 13.0 and 13.9: at 13.9 the cutoff is
            // 9.9, all four remain and the achievement unlocks.
            if (timeWindow.Count >= matchesNeeded)
            {
                AchievementSystem.unlock(id);
                ignoreFutureEvents = true;
                timeWindow.Clear();
            }
        }
    }
}

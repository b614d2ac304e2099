/*
 * Unlocks after five matches of exactly five gems within five seconds, keeping their times in a
 * queue that forms a sliding window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostGemsAchievements
{
    public class a55s : Achievement, MatchEventListener
    {
        private Queue<float> timeWindow = new Queue<float>();
        private const float timeWindowInSeconds = 5f;
        private const int matchesNeeded = 5;

        private bool ignoreFutureEvents;

        public a55s() : base("achievement.55s", "achievement.55s", "@achievement.55s.title@", "@achievement.55s.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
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

            if (e.affectedGems.Count == 5)
                timeWindow.Enqueue(Time.time);

            // Stamps older than five seconds are dropped on every match, even one of another size;
            // a stamp exactly five seconds old stays.
            while (timeWindow.Count != 0 && timeWindow.Peek() < Time.time - timeWindowInSeconds)
                timeWindow.Dequeue();

            // For example, five-gem matches at 20.0, 21.0, 22.5, 23.8 and 24.9: at 24.9 the cutoff
            // is 19.9, all five remain and the achievement unlocks.
            if (timeWindow.Count >= matchesNeeded)
            {
                AchievementSystem.unlock(id);
                ignoreFutureEvents = true;
                timeWindow.Clear();
            }
        }
    }
}

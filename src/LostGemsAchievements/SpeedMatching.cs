/*
 * Unlocks after 30 gem swaps in a level located in Granada, where each swap comes no more than 20
 * seconds after the one before it.
 */
using UnityEngine;

namespace LostGemsAchievements
{
    public class SpeedMatching : Achievement, GemSwappedEventListener
    {
        private int numGemsSwapped;
        private float lastTimeMeasure;
        private bool ignoreFutureEvents;

        private int neededGemsSwapped = 30;
        private float allowedTimeFrameInSeconds = 20;

        public SpeedMatching() : base("achievement.speedmatching", "achievement.speedmatching", "@achievement.speedmatching.title@", "@achievement.speedmatching.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
        {
        }

        public override void initialize()
        {
            base.initialize();
            EventController.register<GemSwappedEvent>(this);
            numGemsSwapped = 0;
        }

        public override void deinitialize()
        {
            base.deinitialize();
            EventController.unregisterAll(this);
        }

        public void onGemSwapped(GemSwappedEvent e)
        {
            // The location is compared in lowercase, so any casing of Granada counts.
            if (ignoreFutureEvents || GameController.instance.currentLevel.location.ToLower() != "granada")
                return;

            // The limit is on the gap between swaps, not on the whole run: swaps at 0, 15 and 30
            // seconds keep counting, while a 21-second pause restarts the count at 1.
            if (Time.time - lastTimeMeasure > allowedTimeFrameInSeconds)
                numGemsSwapped = 0;

            numGemsSwapped++;
            lastTimeMeasure = Time.time;

            if (numGemsSwapped >= neededGemsSwapped)
            {
                AchievementSystem.unlock(id);
                ignoreFutureEvents = true;
            }
        }
    }
}

/*
 * Unlocks after a run of consecutive matches whose first affected gem has the same type, tracked
 * with the last seen type and a counter.
 */
using UnityEngine;

namespace LostGemsAchievements
{
    public class TripleMatch : Achievement, MatchEventListener
    {
        private int numGemsSwapped;
        private float lastTimeMeasure;
        private bool ignoreFutureEvents;
        private GemType lastGemType;
		private int counter;

		private int neededGemsSwapped = 4;
		private float allowedTimeFrameInSeconds = 60;

		public TripleMatch() : base("achievement.triplematch", "achievement.triplematch", "@achievement.triplematch.title@", "@achievement.triplematch.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
		{
		}

		public override void initialize()
		{
			base.initialize();
			EventController.register<MatchEvent>(this);
			counter = 0;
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

			// Each repeat of the recorded type adds one; after a first match of type A sets the
			// type, five more A matches in a row reach 5 and unlock.
			if(e.affectedGems.Count > 0 && e.affectedGems[0].type == lastGemType) {
				counter++;
				if (counter >= 5) {
					AchievementSystem.unlock(id);
					ignoreFutureEvents = true;
				}
			} else {
				counter = 0;
				if (e.affectedGems.Count > 0)
				{
					lastGemType = e.affectedGems[0].type;
				}
				else
				{
					// A match with no gems records NotSet and restarts the run.
					lastGemType = GemType.NotSet;
				}
			}
		}
    }
}

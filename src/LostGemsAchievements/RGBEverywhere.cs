/*
 * Unlocks once at least 255 gems each of Type2, Type3 and Type1 have been broken, counting both
 * gems removed by matches and single gem breaks. Both event handlers add to the three counters and
 * then call check. Once all three reach the threshold, check unlocks the achievement and stops
 * match counting.
 */
namespace LostGemsAchievements
{
    public class RGBEverywhere : Achievement, MatchEventListener, SingleGemBreakEventListener
    {
        private bool ignoreFutureEvents;
        private int counterR;
        private int counterB;
        private int counterG;

        public RGBEverywhere() : base("achievement.rgbeverywhere", "achievement.rgbeverywhere", "@achievement.rgbeverywhere.title@", "@achievement.rgbeverywhere.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
        {
        }

        public override void initialize()
        {
            base.initialize();
            EventController.register<MatchEvent>(this);
            EventController.register<SingleGemBreakEvent>(this);
            // Counters start over on each initialize, so progress spans only one initialize and
            // deinitialize cycle.
            counterR = 0;
            counterG = 0;
            counterB = 0;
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

            e.affectedGems.forEach(gem =>
            {
				if(gem.type == GemType.Type2) counterR++;
				if(gem.type == GemType.Type3) counterG++;
				if(gem.type == GemType.Type1) counterB++;
            });

            check();
        }

		public void onSingleGemBreak(SingleGemBreakEvent e) {
            if(e.type == GemType.Type2) counterR++;
            if(e.type == GemType.Type3) counterG++;
            if(e.type == GemType.Type1) counterB++;
			check();
        }

        private void check() {
            // All three must reach 255; for example counts of 300, 255 and 254 don't unlock yet.
            if (counterR >= 255 && counterG >= 255 && counterB >= 255)
            {
                AchievementSystem.unlock(id);
                ignoreFutureEvents = true;
            }
        }
    }
}

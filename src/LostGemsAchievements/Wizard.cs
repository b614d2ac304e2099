/*
 * Unlocks when a level is won with a timeNeeded of at most 10, checked on each PreGameWonEvent.
 */
namespace LostGemsAchievements
{
    public class Wizard : Achievement, PreGameWonEventListener
    {
        public Wizard() : base("achievement.wizard", "achievement.wizard", "@achievement.wizard.title@", "@achievement.wizard.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
        {
        }

        public override void initialize()
        {
            base.initialize();
            EventController.register<PreGameWonEvent>(this);
        }

        public override void deinitialize()
        {
            base.deinitialize();
            EventController.unregisterAll(this);
        }

        public void onPreGameWon(PreGameWonEvent e)
        {
            // The bound is inclusive, so exactly 10 still qualifies; unlock is called on every
            // qualifying win.
            if(e.levelWinInfo.timeNeeded <= 10f) {
                AchievementSystem.unlock(id);
            }
        }
    }
}

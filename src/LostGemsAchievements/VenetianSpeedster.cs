/*
 * Unlocks when the player makes ten matches in a level located in Venice before the elapsed game
 * time reaches 10. Matches not made by the user are ignored. The time handler stops all further
 * counting once the elapsed time hits that limit.
 */
using UnityEngine;

namespace LostGemsAchievements
{
    public class VenetianSpeedster : Achievement, GameTimeUpdatedEventListener, MatchEventListener
    {
        private bool ignoreFutureEvents;
        private int counter;
        public VenetianSpeedster() : base("achievement.venetianspeedster", "achievement.venetianspeedster", "@achievement.venetianspeedster.title@", "@achievement.venetianspeedster.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
        {
        }

        public override void initialize()
        {
            base.initialize();
            EventController.register<MatchEvent>(this);
            EventController.register<GameTimeUpdatedEvent>(this);
            counter = 0;
        }

        public override void deinitialize()
        {
            base.deinitialize();
            EventController.unregisterAll(this);
        }

        public void onMatch(MatchEvent e)
        {
            if (ignoreFutureEvents || MainGameScreen.currentLevel.location.ToLower() != "venice")
                return;

			// Matches with isUserMade false still pass through but add nothing.
			if(e.match.isUserMade) {
                counter++;
            }

            if (counter >= 10)
            {
                AchievementSystem.unlock(id);
                ignoreFutureEvents = true;
            }
        }

        public void onGameTimeUpdated(GameTimeUpdatedEvent e)
        {
            // Once timeElapsed reaches 10 the flag blocks onMatch from then on, so later matches
            // never count.
            if (e.timeElapsed >= 10)
                ignoreFutureEvents = true;
        }

    }
}

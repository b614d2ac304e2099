/*
 * Unlocks once matches touching a rotated area have been made for areas 2, 3 and 4 wide. The
 * power-phase handler records the chosen area, and a rotationChosen action arms matching. onMatch
 * then counts only matches from the same frame as the first match after that, and disarms on a
 * later frame.
 */
using UnityEngine;

namespace LostGemsAchievements
{
    public class RotationalExpert : Achievement, MatchEventListener, NextPowerPhaseEventListener
    {
        private bool ignoreFutureEvents;
        private int counter;
        private float firstMatchTime = -1;
        private bool r2MatchDone = false;
        private bool r3MatchDone = false;
        private bool r4MatchDone = false;
        private Area lastDoneRotationArea;
        /// <summary>
        /// Set by a rotationChosen action and cleared once a match arrives in a later frame, so
        /// matches only count right after a confirmed rotation.
        /// </summary>
        private bool isConfirmedRotation;

        public RotationalExpert() : base("achievement.rotationalexpert", "achievement.rotationalexpert", "@achievement.rotationalexpert.title@", "@achievement.rotationalexpert.description@", State.Revealed, Achievement.Type.Standard, 0, 0, true)
        {
        }

        public override void initialize()
        {
            base.initialize();
            EventController.register<MatchEvent>(this);
            EventController.register<NextPowerPhaseEvent>(this);
            counter = 0;
            r2MatchDone = false;
            r3MatchDone = false;
            r4MatchDone = false;
            isConfirmedRotation = false;
            lastDoneRotationArea = null;
            firstMatchTime = -1;
        }

        public override void deinitialize()
        {
            base.deinitialize();
            EventController.unregisterAll(this);
        }

        public void onMatch(MatchEvent e)
        {
            if (ignoreFutureEvents || !isConfirmedRotation)
                return;

            // The first match after a rotation stamps the frame time; further matches in that same
            // frame are also evaluated, while one in any later frame disarms until the next
            // rotation.
            if (firstMatchTime == -1)
            {
                firstMatchTime = Time.time;
            }
            else if (firstMatchTime != Time.time)
            {
                firstMatchTime = -1;
                lastDoneRotationArea = null;
                isConfirmedRotation = false;
                return;
            }
            // True if at least one matched gem lies inside the rotated area.
            bool rotationMatch = e.affectedGems.filter(gem => lastDoneRotationArea.isContained(new BoardPosition(gem.row, gem.column))).Count > 0;
            // The width flags accumulate across rotations, so the three widths can be done in any
            // order and at different times.
            r2MatchDone = r2MatchDone || lastDoneRotationArea.width == 2 && rotationMatch;
            r3MatchDone = r3MatchDone || lastDoneRotationArea.width == 3 && rotationMatch;
            r4MatchDone = r4MatchDone || lastDoneRotationArea.width == 4 && rotationMatch;
            if (r2MatchDone && r3MatchDone && r4MatchDone)
            {
                AchievementSystem.unlock(id);
                ignoreFutureEvents = true;
            }
        }

        public void onNextPowerPhase(NextPowerPhaseEvent e)
        {
            if (e.action.Equals("areaChosen"))
            {
                lastDoneRotationArea = e.area;
            }
            else if (e.action.Equals("rotationChosen"))
            {
                isConfirmedRotation = true;
                firstMatchTime = -1;
            }
        }
    }
}

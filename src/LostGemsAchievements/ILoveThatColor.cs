/*
 * Unlocks after a run of consecutive matches whose first affected gem shares one type, counting
 * the matches that repeat the run's starting type.
 */
using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock when the user keeps matching gems of the same type in consecutive matches.
	/// </summary>
	public class ILoveThatColor : Achievement, Listener, MatchEventListener
	{
		private int numGemsSwapped;
		private float lastTimeMeasure;
		private bool ignoreFutureEvents = false;
		
		/// <summary>
		/// Type that starts the current run; it is set only when a run breaks, not in initialize.
		/// </summary>
		private GemType lastGemType;
		private int counter;
		
		int neededGemsSwapped = 4;
		float allowedTimeFrameInSeconds = 60f;
		
		public ILoveThatColor() : base("achievement.ilovethatcolor", "achievement.ilovethatcolor", "@achievement.ilovethatcolor.title@", "@achievement.ilovethatcolor.description@", State.Revealed, Type.Standard, 0, 0)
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
			if(ignoreFutureEvents)
			{
				return;
			}
			
			// The opening match of a run only records its type and leaves counter at 0, so
			// reaching 9 takes ten consecutive same-type matches; an empty gem list restarts the
			// run with NotSet.
			if(e.affectedGems.Count > 0 && e.affectedGems[0].type == lastGemType)
			{
				counter++;
				
				if(counter >= 9)
				{
					AchievementSystem.unlock(id);
					ignoreFutureEvents = true;
				}
			}
			else
			{
				counter=0;
				if( e.affectedGems.Count > 0) lastGemType = e.affectedGems[0].type;
				else lastGemType = GemType.NotSet;
			}
		}
	}
}

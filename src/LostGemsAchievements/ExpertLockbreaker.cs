using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock when the user breaks ten locks in time window.
	/// </summary>
	public class ExpertLockbreaker : Achievement
	{
		#region Private Internal Constants
		private const float timeWindowInSeconds = 30f;
		
		private const int lockBreaksNeeded = 10;
		#endregion

		#region Private Internal Variables
		private int numLockbreaks;
		private float lastTimeMeasure;
		private bool ignoreFutureEvents = false;

		private int neededLockbreaks = 10;
		private float allowedTimeFrameInSeconds = 30f;
		private Queue<float> timeWindow = new Queue<float>();
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="LostGemsAchievements.ExpertLockbreaker"/> class.
		/// </summary>
		public ExpertLockbreaker() : base("achievement.expertlockbreaker", "achievement.expertlockbreaker", "@achievement.expertlockbreaker.title@", "@achievement.expertlockbreaker.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			
			numLockbreaks = 0;
		}
		
		/// <summary>
		/// Deinitialize this instance.
		/// </summary>
		public override void deinitialize()
		{
			base.deinitialize();
		}

		/// <summary>
		/// Raises the Tile state changed event.
		/// </summary>
		/// <param name="e">Tile state changed event.</param>
		public void onTileStateChangedCalledByUI(TileStateChangedEvent e)
		{
			if(ignoreFutureEvents)
			{
				return;
			}

			// Only a demotion by one step into Normal, Caged or Caged2 counts as a lock break.
			if(e.newState != TileState.Normal && e.newState != TileState.Caged && e.newState != TileState.Caged2)
			{
				return;
			}

			if(e.newState != e.oldState.DemotesTo())
			{
				return;
			}

			timeWindow.Enqueue(Time.time);

			// Drops timestamps older than the window; the newest entry always stays, so Peek never
			// hits an empty queue.
			while(timeWindow.Peek() < Time.time - timeWindowInSeconds)
			{
				timeWindow.Dequeue();
			}

			// Example: ten breaks between 0s and 29s unlock; a break at 31s drops the one at 0s.
			if(timeWindow.Count >= lockBreaksNeeded)
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
				timeWindow.Clear();
			}
		}
		#endregion
	}
}

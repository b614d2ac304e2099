using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock when the user breaks five locks in time window.
	/// </summary>
	public class LockBreaker : Achievement
	{
		#region Private Internal Constants
		private const float timeWindowInSeconds = 15f;
		
		private const int lockBreaksNeeded = 5;
		#endregion

		#region Private Internal Variables

		private bool ignoreFutureEvents = false;
		private Queue<float> timeWindow = new Queue<float>();

		#endregion
		#region Public Methods
		
		/// <summary>
		/// Initializes a new instance of the <see cref="LostGemsAchievements.LockBreaker"/> class.
		/// </summary>
		public LockBreaker() : base("achievement.lockbreaker", "achievement.lockbreaker", "@achievement.lockbreaker.title@", "@achievement.lockbreaker.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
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
			
			if(e.newState != TileState.Normal && e.newState != TileState.Caged && e.newState != TileState.Caged2)
			{
				return;
			}
			
			if(e.newState != e.oldState.DemotesTo())
			{
				return;
			}
			
			timeWindow.Enqueue(Time.time);
			
			while(timeWindow.Peek() < Time.time - timeWindowInSeconds)
			{
				timeWindow.Dequeue();
			}
			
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

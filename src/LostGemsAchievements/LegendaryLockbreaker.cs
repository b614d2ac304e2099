using UnityEngine;
using System.Collections.Generic;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock when the user breaks ten locks in ten seconds.
	/// </summary>
	public class LegendaryLockbreaker : Achievement
	{
		#region Private Internal Constants
		private const float timeWindowInSeconds = 10f;
		
		private const int lockBreaksNeeded = 10;
		#endregion

		#region Private Internal Variables
		private bool ignoreFutureEvents = false;
		private Queue<float> timeWindow = new Queue<float>();
		#endregion

		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="LostGemsAchievements.LegendaryLockbreaker"/> class.
		/// </summary>
		public LegendaryLockbreaker() : base("achievement.legendarylockbreaker", "achievement.legendarylockbreaker", "@achievement.legendarylockbreaker.title@", "@achievement.legendarylockbreaker.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			timeWindow.Clear();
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

			// Events outside those locations are not counted and reset the tracking window.
			if(MainGameScreen.currentLevel.location.ToLower() != "cairo" && MainGameScreen.currentLevel.location.ToLower() != "nile delta")
			{
				timeWindow.Clear();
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

using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlocks when the user breaks 4 locks with a singular match with no time elapsed between the last lock break and the next.
	/// </summary>
	public class LockBomb : Achievement, Listener, GameTimeUpdatedEventListener, TileStateChangedEventListener
	{
		#region Private Internal Variables

		private bool ignoreFutureEvents = false;
		private float lastTime;
		private float lastTimeLockBreak;
		private int counter;

		#endregion
		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="LostGemsAchievements.LockBomb"/> class.
		/// </summary>
		public LockBomb() : base("achievement.lockbomb", "achievement.lockbomb", "@achievement.lockbomb.title@", "@achievement.lockbomb.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			EventController.register<TileStateChangedEvent>(this);
			EventController.register<GameTimeUpdatedEvent>(this);

			counter = 0;
		}
		
		/// <summary>
		/// Deinitialize this instance.
		/// </summary>
		public override void deinitialize()
		{
			base.deinitialize();

			EventController.unregisterAll(this);
		}
		
		/// <summary>
		/// Raises the Tile state changed event.
		/// </summary>
		/// <param name="e">Tile state changed event.</param>
		public void onTileStateChanged(TileStateChangedEvent e)
		{
			if(ignoreFutureEvents)
			{
				return;
			}

			// Any time update since the last break restarts the count.
			if(lastTime != lastTimeLockBreak)
			{
				counter=0;
			}

			if(e.oldState == TileState.Caged || e.oldState == TileState.Caged2 || e.oldState == TileState.Caged3)
			{
				counter++;
				lastTimeLockBreak = lastTime;
			}

			if(counter >= 4)
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
			}
		}

		/// <summary>
		/// Raises the game time updated event.
		/// </summary>
		/// <param name="e">Event data.</param>
		public void onGameTimeUpdated(GameTimeUpdatedEvent e)
		{
			lastTime = e.timeElapsed;
		}
		#endregion
	}
}

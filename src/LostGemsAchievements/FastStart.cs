using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlocks when the first key is used in less than 30 seconds.
	/// </summary>
	public class FastStart : Achievement, Listener, GameTimeUpdatedEventListener, KeyUsedEventListener
	{
		#region Private Internal Variables

		private float currentGameTime;

		#endregion

		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="LostGemsAchievements.FastStart"/> class.
		/// </summary>
		public FastStart() : base("achievement.faststart", "achievement.faststart", "@achievement.faststart.title@", "@achievement.faststart.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			EventController.register<GameTimeUpdatedEvent>(this);
			EventController.register<KeyUsedEvent>(this);

			currentGameTime = 0f;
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
		/// Raises the game time updated event.
		/// </summary>
		/// <param name="e">The game time updated event.</param>
		public void onGameTimeUpdated(GameTimeUpdatedEvent e)
		{
			currentGameTime = e.timeElapsed;
		}

		/// <summary>
		/// Raises the key used event.
		/// </summary>
		/// <param name="e">The key used event.</param>
		public void onKeyUsed(KeyUsedEvent e)
		{
			// Any key use at or before 30 seconds unlocks, not only the first; unlock ignores
			// repeats.
			if(currentGameTime <= 30f)
			{
				AchievementSystem.unlock(id);
			}
		}
		#endregion
	}
}

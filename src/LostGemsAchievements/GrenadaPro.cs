using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock then the user scores over 400,000 points in the Granada Level.
	/// </summary>
	public class GrenadaPro : Achievement, Listener, PlayerScoredEventListener
	{		
		#region Private Internal Variables
		private bool ignoreFutureEvents = false;
		#endregion

		#region Public Methods
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public GrenadaPro() : base("achievement.grenadapro", "achievement.grenadapro", "@achievement.grenadapro.title@", "@achievement.grenadapro.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			
			EventController.register<PlayerScoredEvent>(this);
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
		/// Raises the player scored event.
		/// </summary>
		/// <param name="e">The player scored event.</param>
		public void onPlayerScored(PlayerScoredEvent e)
		{
			if (ignoreFutureEvents)
			{
				return;
			}
			
			if(e.TotalPoints > 400000 && MainGameScreen.currentLevel.location.ToLower() == "granada")
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
			}
		}
		#endregion
	}
}

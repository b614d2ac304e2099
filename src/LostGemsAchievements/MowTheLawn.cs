using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlocks when a user breaks 150 Emeralds with the match of a set.
	/// </summary>
	public class MowTheLawn : Achievement, Listener, MatchEventListener
	{
		#region Private Internal Variables

		private bool ignoreFutureEvents = false;
		private int counter;

		#endregion
		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="LostGemsAchievements.MowTheLawn"/> class.
		/// </summary>
		public MowTheLawn() : base("achievement.mowthelawn", "achievement.mowthelawn", "@achievement.mowthelawn.title@", "@achievement.mowthelawn.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			EventController.register<MatchEvent>(this);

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
		/// Raises the match event.
		/// </summary>
		/// <param name="e">The match event.</param>
		public void onMatch(MatchEvent e)
		{
			if (ignoreFutureEvents)
			{
				return;
			}
			
			ListExtensions.forEach(e.affectedGems, (Gem gem) => {
				// Only gems of Type3 count toward the 150.
				if(gem.type == GemType.Type3){
					counter++;
				}
			});
			
			if(counter >= 150)
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
			}
			
		}
		#endregion
	}
}

using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock then the user creates five matches inside a continuous cascade.
	/// </summary>
	public class CascadingMatches : Achievement, Listener, CascadeEndedEventListener, CascadeStartedEventListener, MatchEventListener
	{		
		#region Private Internal Variables
		private bool ignoreFutureEvents = false;
		private int counter = 0;
		private bool cascadiaTimeBonusBought;
		private bool cascadeIsNotActive=true;
		#endregion

		#region Public Methods
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public CascadingMatches() : base("achievement.cascadingmatches", "achievement.cascadingmatches", "@achievement.cascadingmatches.title@", 
			"@achievement.cascadingmatches.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			
			EventController.register<MatchEvent>(this);
			EventController.register<CascadeStartedEvent>(this);
			EventController.register<CascadeEndedEvent>(this);
			
			counter = 0;
			cascadeIsNotActive=true;
			
			// With no store loaded, the bonus counts as not bought and no cascade ever activates
			// counting.
			cascadiaTimeBonusBought = (GameController.store==null)?false : GameController.store.getStoreItem("@game.store.CascadiaTime.name@").isBought;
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
		/// Raises the match event. Adds a matche to the counter only if it is user made.
		/// </summary>
		/// <param name="e">The match event.</param>
		public void onMatch(MatchEvent e)
		{
			if (ignoreFutureEvents || cascadeIsNotActive)
			{
				return;
			}
			
			if(e.match.isUserMade)
			{
				counter++;
			}
			
			if(counter >= 5)
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
			}
		}

		/// <summary>
		/// Raises the cascade started event. Only activates if the user has bought the cascadia time bonus.
		/// </summary>
		/// <param name="e">The cascade started event.</param>
		public void onCascadeStarted(CascadeStartedEvent e)
		{
			if(!cascadiaTimeBonusBought)
			{
				return;
			}
			
			cascadeIsNotActive=false;
		}

		/// <summary>
		/// Raises the cascade ended event and resets the achievements state.
		/// </summary>
		/// <param name="e">The cascade ended event.</param>
		public void onCascadeEnded(CascadeEndedEvent e)
		{
			// Ending a cascade discards partial progress; five matches must fall inside one
			// cascade.
			cascadeIsNotActive=true;
			counter=0;
		}

		#endregion
	}
}

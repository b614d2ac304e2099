using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock then the user makes 15 matches during the frenzy power is active.
	/// </summary>
	public class FrenziedMatch : Achievement, Listener, MatchEventListener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener
	{		
		#region Private Internal Variables
		private bool ignoreFutureEvents = false;
		private int counter = 0;
		private bool frenzyIsNotActive = true;
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public FrenziedMatch() : base("achievement.frenziedmatch", "achievement.frenziedmatch", "@achievement.frenziedmatch.title@", 
			"@achievement.frenziedmatch.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			
			EventController.register<MatchEvent>(this);
			EventController.register<PowerActivatedEvent>(this);
			EventController.register<PowerFinishedEvent>(this);
			EventController.register<PowerCancelledEvent>(this);
			
			counter = 0;
			frenzyIsNotActive = true;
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
		/// Adds a matche to the counter only if a frenzy is active.
		/// </summary>
		/// <param name="e">The match event.</param>
		public void onMatch(MatchEvent e)
		{
			if (ignoreFutureEvents || frenzyIsNotActive)
			{
				return;
			}
			
			counter++;
			
			if(counter >= 15)
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
			}
		}

		/// <summary>
		/// Activates the flag that there is an active frenzy in the current level if the activated power is frenzy.
		/// </summary>
		/// <param name="e">Event data.</param>
		public void onPowerActivated(PowerActivatedEvent e)
		{
			// Activating any other power stops counting, but the count survives until a finish or
			// cancel.
			if(e.type == PowerType.Frenzy) 
			{
				frenzyIsNotActive = false;
			}
			else
			{
				frenzyIsNotActive = true;
			}
		}
		
		/// <summary>
		/// Resets the achievement when a power is cancelled.
		/// </summary>
		/// <param name="e">Event data.</param>
		public void onPowerCancelled(PowerCancelledEvent e)
		{
			frenzyIsNotActive = true;
			counter = 0;
		}
		
		/// <summary>
		/// Resets the achievement when a powe is finished.
		/// </summary>
		/// <param name="e">Event data</param>
		public void onPowerFinished(PowerFinishedEvent e)
		{
			frenzyIsNotActive = true;
			counter=0;
		}
		#endregion
	}
}

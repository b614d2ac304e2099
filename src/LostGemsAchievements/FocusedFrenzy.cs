using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock then the user activates frenzy and breaks 25 gems inside the Limited Moves game mode.
	/// </summary>
	public class FocusedFrenzy : Achievement, Listener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, TileStateChangedEventListener
	{		
		#region Private Internal Variables
		private bool ignoreFutureEvents = false;
		private bool frenzyIsActive = false;
		private int counter = 0;
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public FocusedFrenzy() : base("achievement.focusedfrenzy", "achievement.focusedfrenzy", "@achievement.focusedfrenzy.title@", 
			"@achievement.focusedfrenzy.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			
			EventController.register<TileStateChangedEvent>(this);
			EventController.register<PowerActivatedEvent>(this);
			EventController.register<PowerFinishedEvent>(this);
			EventController.register<PowerCancelledEvent>(this);
			
			frenzyIsActive = false;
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
		/// Handles any change of tile's status, but only adds to the counter when a tile is damaged.
		/// </summary>
		/// <param name="e">Event data.</param>
		public void onTileStateChanged(TileStateChangedEvent e)
		{
			if (ignoreFutureEvents || !frenzyIsActive || MainGameScreen.currentLevel.gameMode != GameModes.MoveLimited)
			{
				return;
			}
			
			if(e.newState == TileState.Damaged)
			{
				counter++;
			}
			
			if(counter >= 25)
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
			// Activating any other power ends frenzy tracking, though the counter is kept until a
			// finish or cancel.
			if(e.type == PowerType.Frenzy) 
			{
				frenzyIsActive = true;
			}
			else
			{
				frenzyIsActive = false;
			}
		}

		/// <summary>
		/// Resets the achievement when a power is cancelled.
		/// </summary>
		/// <param name="e">Event data.</param>
		public void onPowerCancelled(PowerCancelledEvent e)
		{
			frenzyIsActive = false;
			counter = 0;
		}

		/// <summary>
		/// Resets the achievement when a powe is finished.
		/// </summary>
		/// <param name="e">Event data</param>
		public void onPowerFinished(PowerFinishedEvent e)
		{
			frenzyIsActive = false;
			counter=0;
		}
		#endregion
	}
}

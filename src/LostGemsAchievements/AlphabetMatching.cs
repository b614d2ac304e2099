using UnityEngine;

namespace LostGemsAchievements
{
	/// <summary>
	/// Achievement that unlock then the user matches an L, a T and an X in the same level.
	/// </summary>
	public class AlphabetMatching : Achievement, Listener, MatchEventListener
	{		
		#region Private Internal Variables
		private bool ignoreFutureEvents = false;
		private bool matchL;
		private bool matchT;
		private bool matchX;
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public AlphabetMatching() : base("achievement.alphabetmatching", "achievement.alphabetmatching", "@achievement.alphabetmatching.title@", 
			"@achievement.alphabetmatching.description@", State.Revealed, Type.Standard, 0, 0)
		{
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			
			EventController.register<MatchEvent>(this);
			
			matchL = false;
			matchT = false;
			matchX = false;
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
			
			// The flags latch true, so the three shapes may arrive in any order across matches.
			matchL = matchL || e.match.m_Type == OLDMatchType.MatchL;
			matchT = matchT || e.match.m_Type == OLDMatchType.MatchT;
			matchX = matchX || e.match.m_Type == OLDMatchType.MatchX;
			
			if(matchL && matchT && matchX)
			{
				AchievementSystem.unlock(id);
				ignoreFutureEvents = true;
			}
		}
		#endregion
	}
}

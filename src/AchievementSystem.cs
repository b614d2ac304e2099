using System;
using System.Collections.Generic;

/// <summary>
/// Class that represents a Achievement System.
/// 
/// Achievement providers pattern: http://msdn.microsoft.com/en-us/library/ff649826.aspx
/// </summary>
public class AchievementSystem
{
	private static AchievementProvider provider = new AchievementProviderLocalStorage();
	
	private static Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
	
	/// <summary>
	/// Holds achievements original state.
	/// </summary>
	private static Dictionary<string, Achievement> copy = new Dictionary<string, Achievement>();
	
	/// <summary>
	/// Sets the provider. Call this method first.
	/// </summary>
	/// <param name="provider">Provider.</param>
	public static void setProvider(AchievementProvider provider)
	{
		AchievementSystem.provider = provider;
	}
	
	/// <summary>
	/// Adds an achievement to the system.
	/// </summary>
	/// <param name="achievement">Achievement.</param>
	public static void register(Achievement achievement)
	{
		achievements.Add(achievement.id, achievement);
		copy.Add(achievement.id, achievement);
	}
	
	/// <summary>
	/// Sets the current achievements by making a copy of them.
	/// </summary>
	public static void setCopyAsOriginal()
	{
		achievements = new Dictionary<string, Achievement>(copy);
	}
	
	/// <summary>
	/// Ensures all static achivements defined in Achievements.cs are loaded into memory.
	/// </summary>
	public static void loadCodeStaticAchievements()
	{
		// Reading the static field forces the Achievements class to initialize, which constructs
		// and registers every achievement once.
		bool force=Achievements._dummy==null;
	}
	
	/// <summary>
	/// Initializes all the achievements.
	/// </summary>
	public static void initializeAll()
	{
		loadCodeStaticAchievements();
		
		// Iterates a copy of the values so handlers may change the dictionary during the loop.
		ListExtensions.forEach( new List<Achievement>(achievements.Values), (Achievement a) => { a.initialize(); });
	}
	
	/// <summary>
	/// Deinitializes all the achievements.
	/// </summary>
	public static void deinitializeAll()
	{
		ListExtensions.forEach( new List<Achievement>(achievements.Values), (Achievement a) => { a.deinitialize(); });
	}
	
	/// <summary>
	/// Unlocks the achievement specified by ID.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public static void unlock(string id)
	{	
		check(id);
		
		// An already unlocked achievement is never sent to the provider again and raises no event.
		if(get(id).isUnlocked)
		{
			return;
		}
		
		provider.unlock(achievements[id]);
		
		EventController.submitEvent(new AchievementUnlockedEvent(id));
	}
	
	/// <summary>
	/// Increments the achievement's steps specified by ID.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public static void increment(string id)
	{
		check(id);
		
		provider.increment(achievements[id]);
	}
	
	/// <summary>
	/// Gets the achievement specified by ID.
	/// </summary>
	/// <returns>The achievement.</returns>
	/// <param name="id">Identifier.</param>
	public static Achievement get(string id)
	{
		check(id);
		
		return achievements[id];
	}
	
	/// <summary>
	/// Gets all registered achievements.
	/// </summary>
	/// <returns>The registered achievements.</returns>
	public static List<Achievement> getAll()
	{
		return new List<Achievement>(achievements.Values);
	}
	
	/// <summary>
	/// Ask the provider for the states of achievements. To be called when profile changes.
	/// </summary>
	public static void loadStateFromProvider()
	{
		AchievementResult result = provider.load();
		
		var newDict = new Dictionary<string, Achievement>();
		var current = new List<Achievement>(achievements.Values);
		
		ListExtensions.forEach(result.achievements, (Achievement a) =>
			{
				Achievement found = ArrayExtensions.first(current.ToArray(), (Achievement a2) => { return a2.providerId == a.providerId; });
				
				if(found == null)
				{
					// Any stored achievement whose providerId is not registered aborts the whole
					// load.
					throw new ApplicationException("The achievement provider returned an unknown achievement: " + a.ToString());
				}
				
				// The registered instance is kept, so its listeners stay its own; it takes the stored state.
				found.state = a.state;
				found.currentSteps = a.currentSteps;
				
				// Removed so each registered achievement is matched at most once; a second result
				// with the same providerId throws.
				current.Remove(found);
				
				newDict.Add(found.id, found);
			});
		
		ListExtensions.forEach(current, (Achievement item) =>
			{
				newDict.Add(item.id, item);
			});
		
		achievements = newDict;
	}

	/// <summary>
	/// Every public accessor checks first, so an unknown id throws instead of a
	/// KeyNotFoundException.
	/// </summary>
	private static void check(string id)
	{		
		if(!achievements.ContainsKey(id))
		{
			throw new ApplicationException("The achievement with id '"+id+"' is not registered! Don't forget to add it to Achievements.cs");
		}
	}
}

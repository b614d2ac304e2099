using System;

/// <summary>
/// This class represents a generic achievement.
/// </summary>
public class Achievement
{
	public enum State
	{
		Hidden,
		Revealed,
		Unlocked
	}

	public enum Type
	{
		Standard,
		Incremental
	}

	/// <summary>
	/// Standard achievements always get totalSteps 1 and currentSteps 0, whatever is passed in.
	/// </summary>
	public Achievement(string id, string providerId, string name, string description, State state, Type type, int totalSteps, int currentSteps, bool autoRegister = true)
	{
		this.id = id;
		this.providerId = providerId;
		this.name = name;
		this.description = description;
		this.state = state;
		this.type = type;
		this.totalSteps = totalSteps;
		this.currentSteps = currentSteps;
		
		if(type == Type.Standard)
		{
			this.totalSteps = 1;
			this.currentSteps = 0;
		}
		
		// Registration uses the id as a dictionary key, so constructing two achievements with the
		// same id throws.
		if(autoRegister)
		{
			AchievementSystem.register(this);
		}
	}

	/// <summary>
	/// Gets or sets the ID. For example: "achievement.firstBlood". This ID will be localized  
	/// when GetAchievementProvider() == null.
	/// </summary>
	/// <value>The ID for this achievement.</value>
	public string id {
		get;
		set;
	}
	
	/// <summary>
	/// Gets the provider to use id. For instance, the Google Games ID for this achievement.
	/// </summary>
	/// <value>The provider to use ID.</value>
	public string providerId {
		get;
		private set;
	}
	
	/// <summary>
	/// Gets or sets the name to be displayed in the list of achievements. Example: "First blood".
	/// </summary>
	/// <value>The name of the achievement.</value>
	public string name {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the description to be displayed when previewing this achievement.
	/// Example: "Get your first kill".
	/// </summary>
	/// <value>The description.</value>
	public string description {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the state of this achievement.
	/// </summary>
	/// <value>The state.</value>
	public State state {
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the type of this achievement.
	/// </summary>
	/// <value>The type.</value>
	public Type type {
		get;
		set;
	}
	
	/// <summary>
	/// Gets how many steps are required to unlock the achievement.
	/// </summary>
	/// <value>The total number of steps.</value>
	public int totalSteps {
		get;
		private set;
	}
	
	/// <summary>
	/// Gets or sets the current steps (completion).
	/// </summary>
	/// <value>The current steps.</value>
	public int currentSteps {
		get;
		set;
	}
	
	/// <summary>
	/// Gets the percentage completed of this achievement. Usefull for incremental achievements.
	/// </summary>
	/// <value>The percentage.</value>
	public float percentage {
		get
		{
			// Standard achievements give 0 here; a totalSteps of 0 on an incremental one gives NaN
			// or infinity.
			return (float)currentSteps / (float)totalSteps;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Achievement"/> is unlocked.
	/// </summary>
	/// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
	public bool isUnlocked {
		get
		{
			return state == State.Unlocked;
		}
	}

	/// <summary>
	/// Subclasses register their event listeners here and clear their per-level counters.
	/// </summary>
	public virtual void initialize()
	{
	}
	
	/// <summary>
	/// Subclasses that registered listeners unregister them here.
	/// </summary>
	public virtual void deinitialize()
	{
	}

	public override string ToString()
	{
		return string.Format("[Achievement: id={0}, providerId={1}, name={2}, description={3}, state={4}, type={5}, totalSteps={6}, currentSteps={7}]", id,providerId,name,description,state,type,totalSteps,currentSteps);
	}
}

/**
 * Special Event made for power system.
 * This event is used to soley transport messages between powers and frontend.
 * action(String) can have the following values:
 * RestrictInteraction -> info for input handlers to restrict input
 * TryActivateRow -> Player clicked a row effects button
 * TryActivateColumn -> Player clicked a column effects button
 * TryActivateHorizontalArea -> Player clicked a confirm button in the healing area horizontal selection
 * TryActivateVerticalArea -> Player clicked a confirm button in the healing area vertical selection
 * TryActivatePowerByFlip -> Player clicked the button for the thermoflip
 * LoseLevel -> for the EndlessMinutes, indtcating that the player should loose.
 **/  
public class NextPowerPhaseEvent : Event {
		
	/// <summary>
	/// Only the action is set; row, column and param stay 0, area stays null, and direction keeps
	/// its default value.
	/// </summary>
	public NextPowerPhaseEvent(string action) {
		this.action = action;
	}

	/// <summary>
	/// Unused fields keep their default values.
	/// </summary>
	public NextPowerPhaseEvent(string action, int row, int column) {
		this.action = action;
		this.row = row;
		this.column = column;
	}

	public NextPowerPhaseEvent(string action, int row, int column, Direction dir) {
		this.action = action;
		this.row = row;
		this.column = column;
		this.direction = dir;
	}

	/// <summary>
	/// Used by the area actions; row and column stay 0.
	/// </summary>
	public NextPowerPhaseEvent(string action, Area area) {
		this.action = action;
		this.area = area;
	}

	public NextPowerPhaseEvent(string action, Direction dir) {
		this.action = action;
		this.direction = dir;	
	}

	/// <summary>
	/// param holds an action-specific integer.
	/// </summary>
	public NextPowerPhaseEvent(string action, int param) {
		this.action = action;
		this.param = param;	
	}

	public string action { get ; private set; }
	public int row { get ; private set; }
	public int column { get ; private set ; }
	public Area area{ get ; private set;}
	public Direction direction { get; private set; }
	public int param { get; private set; }

}

/// <summary>
/// Carries a power type to activate, optionally with a board row and column; the one-argument
/// constructor sets both to -1.
/// </summary>
public class ActivatePowerEvent : Event {
	public ActivatePowerEvent(PowerType type) {
		this.row = -1;
		this.column = -1;
		this.type = type;
	}

	public ActivatePowerEvent(PowerType type, int row, int column) {
		this.row = row;
		this.column = column;
		this.type = type;
	}

	public PowerType type { get ; private set; }
	public int row { get ; private set; }
	public int column { get ; private set; }
}

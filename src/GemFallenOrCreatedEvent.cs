using System.Collections.Generic;

/**
 *  submitted when a Gem fell down a level or a gem was created.
 **/
public class GemFallenOrCreatedEvent : Event {
	public GemFallenOrCreatedEvent(List<GemAction> actions) {
		this.actions = actions;
	}

	/// <summary>
	/// The same list instance that was passed in is stored, not a copy.
	/// </summary>
	public List<GemAction> actions { get ; private set ; }

	/// <summary>
	/// Returns the first action starting at that position, or null if none does.
	/// </summary>
	public GemAction getBySource(int row, int column) {
		foreach(GemAction act in actions) {
			if(act.sourceColumn == column && act.sourceRow == row) return act;
		}
		return null;
	}
}

/**
 * submitted when the state of a tile changed.
 */
public class TileStateChangedEvent : Event {

	/// <summary>
	/// Arguments run row, column, new state, old state, while the properties are declared in
	/// another order, so match them by name rather than position.
	/// </summary>
	public TileStateChangedEvent(int row, int column, TileState newState, TileState oldState) {
		this.row = row;
		this.column = column;
		this.newState = newState;
		this.oldState = oldState;
	}

	public TileState newState { get; private set; }
	public TileState oldState { get ; private set; }
	public int row {get ; private set ;}
	public int column {get ; private set ; }
}

/**
 * submitted, when a the user is trying to swap two gems
 **/
public class GemSwappedEvent : Event {
	private int row;
	private int column;
	private Direction direction;

	public GemSwappedEvent(int row, int column, Direction direction, bool wasTappedSwap = false) {
		this.row = row;
		this.column = column;
		this.direction = direction;
		this.wasTappedSwap = wasTappedSwap;
	}
	
	public int sourceRow { get { return row; } }
	public int sourceColumn { get { return column; } }
	public Direction sourceDirection { get { return direction; } }
	public bool wasTappedSwap { get; private set; }

	/// <summary>
	/// Up gives row-1 and Down row+1, while Left and Right keep the row; for example, row 4 with Up
	/// yields target row 3, and any other direction value yields -1.
	/// </summary>
	public int targetRow {
		get {
			switch(direction) {
				case Direction.Up:
					return row-1;
				case Direction.Down:
					return row+1;
				case Direction.Left:
				case Direction.Right:
					return row;
				default:
					return -1;
			}
		}
	}

	/// <summary>
	/// Right adds one column and Left subtracts one, while Up and Down keep the column; any other
	/// direction value yields -1, matching targetRow.
	/// </summary>
	public int targetColumn {
		get {
			switch(direction) {
			case Direction.Right:
				return column+1;
			case Direction.Left:
				return column-1;
			case Direction.Up:
			case Direction.Down:
				return column;
			default:
				return -1;
			}
		}
	}
}

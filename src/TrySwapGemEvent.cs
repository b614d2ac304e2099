/// <summary>
/// Carries a source row, column and swap direction with no computed target; wasTappedSwap is false
/// when omitted.
/// </summary>
public class TrySwapGemEvent : Event {
	public TrySwapGemEvent(int row, int column, Direction direction, bool wasTappedSwap = false) {
		this.row = row;
		this.column = column;
		this.direction = direction;
		this.wasTappedSwap = wasTappedSwap;
	}

	public int row { get ; private set ; }
	public int column { get ; private set ; }
	public Direction direction { get ; private set; }
	public bool wasTappedSwap { get; private set; }
}

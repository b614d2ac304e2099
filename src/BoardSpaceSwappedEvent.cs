/// <summary>
/// Carries source and target row and column; the constructor takes them in source row, source
/// column, target row, target column order.
/// </summary>
public class BoardSpaceSwappedEvent : Event {
	public BoardSpaceSwappedEvent(int sR, int sC, int tR, int tC) {
		sourceRow = sR;
		sourceColumn = sC;
		targetRow = tR;
		targetColumn = tC;
	}
	public int targetRow {
		get ;
		private set ;
	}
	public int targetColumn {
		get ;
		private set ;
	}
	public int sourceRow {
		get ;
		private set ;
	}
	public int sourceColumn {
		get ;
		private set ;
	}
}

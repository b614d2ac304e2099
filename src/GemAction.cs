/// <summary>
/// Record of one gem movement, either fallen or newly created. It holds the source and target row
/// and column and, for created gems, the type to make, which defaults to Type1.
/// </summary>
public class GemAction {
    public enum GemActionType { Fallen, Created };
    public GemAction(GemActionType type) {
        this.type = type;
    }

    public GemActionType type { get; private set; }
    public int sourceRow = 0;
    public int sourceColumn = 0;
    public int targetRow = 0;
    public int targetColumn = 0;
    public GemType createType = GemType.Type1;

    public void setSourcePos(int r, int c) {
        this.sourceRow = r;
        this.sourceColumn = c;
    }

    public void setTargetPos(int r, int c) {
        this.targetRow = r;
        this.targetColumn = c;
    }
}

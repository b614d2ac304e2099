/// <summary>
/// Row and column of a board cell with value equality. Equals requires the same runtime type and
/// equal row and column, and GetHashCode folds them as row*8+column, so (1,2) hashes to 10 and
/// equal positions hash alike.
/// </summary>
public class BoardPosition {

    public BoardPosition() {
        this.row = 0;
        this.column = 0;
    }

    public BoardPosition(int row, int column) {
        this.row = row;
        this.column = column;
    }
    public int row { get; set; }
    public int column { get; set; }

    public override bool Equals(object obj) {
        if (obj == null || obj.GetType() != this.GetType()) {
            return false;
        } else {
            BoardPosition other = (BoardPosition)obj;
            return (this.row == other.row)
                && (this.column == other.column);
        }
    }

    public override int GetHashCode() {
        return row * 8 + column;
    }

    public override string ToString() {
        return string.Format("[BoardPosition: row={0}, column={1}]", row, column);
    }

}

/// <summary>
/// Base for pieces that sit on a board space; position comes from that space while assigned, else
/// from local fields.
/// </summary>
public class BoardSpacePiece {
    public BoardSpacePiece() {
    }

    // this storage is only used when a gem is not placed on the board.
    // gem can only be added to the list or destroyed if it is not on the board.
    private int _column = 0;
    public int column {
        get { return assignedBoardSpace != null ? assignedBoardSpace.column : _column; }
        protected set { _column = value; }
    }
    private int _row = 0;
    public int row {
        get { return assignedBoardSpace != null ? assignedBoardSpace.row : _row; }
        protected set { _row = value; }
    }
    public BoardSpace assignedBoardSpace { get; set; }

    /// <summary>
    /// With a null argument the direction is random; otherwise it is always Down.
    /// </summary>
    public Direction getDirectionTo(BoardSpacePiece other) {
        if (other == null) {
            return DirectionExtensions.RandomDir();
        } else {
            return Direction.Down;
        }
    }

    public bool isOnBoard { get { return assignedBoardSpace != null; } }
}

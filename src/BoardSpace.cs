/*
 * One board cell that ties a position to the tile and gem on it. The constructor creates both
 * pieces bound back to this space, and gem may later be set to null to leave the cell empty.
 */
using UnityEngine;

public class BoardSpace {

    Tile _tile;
    Gem _gem;
    public GemType pendingGemType;

    public BoardPosition position = new BoardPosition();

    public BoardSpace(int row, int column) {
        this._tile = new Tile(this);
        this._gem = new Gem(this);
        this.position.row = row;
        this.position.column = column;
    }

    public int row {
        get { return this.position.row; }
    }

    public int column {
        get { return this.position.column; }
    }

    public Tile tile {
        get { return _tile; }
        set { _tile = value; }
    }

    public Gem gem {
        get { return _gem; }
        set { _gem = value; }
    }
}

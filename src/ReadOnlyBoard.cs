/// <summary>
/// Board access limited to looking up the Gem and Tile at a BoardPosition; it declares no mutators.
/// </summary>
public interface ReadOnlyBoard
{
    Gem getGem(BoardPosition position);
    Tile getTile(BoardPosition tile);
}

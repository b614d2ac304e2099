/// <summary>
/// Carries a gem and a direction; row and column read the gem's position on each access.
/// </summary>
public class FailSwapEvent: Event {
  public Gem gem;
  public Direction dir;
  
  public FailSwapEvent(Gem _gem, Direction _dir) {
    gem = _gem;
    dir = _dir;
  }
  
  public int row {get {return gem.row;}}
  public int column {get {return gem.column;}}
}

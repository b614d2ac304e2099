/// <summary>
/// Base for special gem effects: byAction maps a gem action to a new handler, with EmptyAction for
/// any other action, and the caller runs it on the board. destroyGem is the shared removal step. It
/// skips the cell when the gem is null, sits elsewhere, is already matched, was on a match-blocking
/// tile or cannot be destroyed. Otherwise it triggers the gem's match action, clears the cell and
/// submits a break event with the cause and affected gems.
/// </summary>
public abstract class SpecialGemAction
{
    public abstract void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades);

    protected SpecialGemAction()
    {
    }

    public static SpecialGemAction byAction(Gem.Action action)
    {
        switch (action)
        {
            case Gem.Action.Exploding3x3:
                return new Explode3x3Action();
            case Gem.Action.RowOrColumn:
                return new RowOrColumnAction();
            case Gem.Action.Bomb:
                return new BombAction();
            case Gem.Action.Cross:
                return new CrossAction();
            case Gem.Action.Snake:
                return new XAction();
            default:
                return new EmptyAction();
        }
    }

    protected void destroyGem(Gem gem, int row, int column, Board board, Gem.Action gemAction, GemBreakCause breakCause, Gem[] affectedGems, TileState tileStateBeforeRemovingLocks)
    {
        if(gem == null || gem.row != row || gem.column != column || gem.alreadyMatched || tileStateBeforeRemovingLocks.BlockMatch() || !gem.type.canBeDestroyed())
        {
            return;
        }

        gem.onMatch(gemAction, null, null, null, Direction.Down);
        board.setGem(null, row, column);
        EventController.submitEvent(new SingleGemBreakEvent(row, column, gem.type, breakCause, affectedGems));
    }

}

/*
 * Clears both diagonals through the target, stepping outward one cell at a time in all four
 * diagonal directions. It then reports one break event and asks for a fall check.
 */
using UnityEngine;

public class XAction : SpecialGemAction
{

	public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
	{
		// The step count comes from board.width - 1 only. At i = 0 all four calls hit the target,
		// so upgrades get four events there, but destroyGem removes the gem only once because the
		// first call clears the cell.
		for (int i = 0; i < board.width - 1; ++i)
		{
            removeGem(board, targetPosition.row - i, targetPosition.column - i, upgrades);
            removeGem(board, targetPosition.row - i, targetPosition.column + i, upgrades);
            removeGem(board, targetPosition.row + i, targetPosition.column - i, upgrades);
            removeGem(board, targetPosition.row + i, targetPosition.column + i, upgrades);
		}
        EventController.submitEvent(new SingleGemBreakEvent(targetPosition, GemType.PowerGemMatchX));
        GameController.instance.checkForFallNextTick = true;
    }

    private void removeGem(Board board, int r, int c, Upgrade[] upgrades)
    {
        Gem gem = board.getGem(r, c);
        var tileStateBeforeRemovingLocks = board.getTile(r, c) != null ? board.getTile(r, c).state : TileState.Empty;
        upgrades.forEach(delegate(Upgrade upgrade) {
            upgrade.onNextPowerPhase(board, new NextPowerPhaseEvent(string.Empty, r, c));
        });
        destroyGem(gem, r, c, board, Gem.Action.Snake, GemBreakCause.NormalMatch, new Gem[0], tileStateBeforeRemovingLocks);
    }
}

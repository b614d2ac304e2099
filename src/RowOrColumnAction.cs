/*
 * Clears a whole row or column through the target, choosing by the target gem's isHorizontal flag.
 * It then reports one break event and asks for both a fall check and a match check on the next
 * tick. CrossAction also calls the two public blasts. Each cell notifies upgrades first and then
 * goes through the shared destroyGem checks.
 */
using UnityEngine;

public class RowOrColumnAction : SpecialGemAction
{
	public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
	{
		if (board.getGem(targetPosition).isHorizontal)
		{
			horizontalBlast(board, targetPosition, upgrades);
		} else {
			verticalBlast(board, targetPosition, upgrades);
		}
		EventController.submitEvent(new SingleGemBreakEvent(targetPosition, GemType.PowerGemMatchL));
		GameController.instance.checkForFallNextTick = true;
		GameController.instance.checkMatchesNextTick = true;
	}
	
	public void horizontalBlast(Board board, BoardPosition targetPosition, Upgrade[] upgrades)
	{
		for (int i = 0; i < board.width; ++i)
		{
			_destroyGem(board, targetPosition.row, i, upgrades);
		}
	}

	public void verticalBlast(Board board, BoardPosition targetPosition, Upgrade[] upgrades)
	{
		for (int i = 0; i < board.height; ++i)
		{
			_destroyGem(board, i, targetPosition.column, upgrades);
		}
	}

	private void _destroyGem(Board board, int row, int column, Upgrade[] upgrades)
	{
		Gem gem = board.getGem(row, column);
		// A missing tile is treated as Empty, which does not block the match.
		var tileStateBeforeRemovingLocks = board.getTile(row, column) != null ? board.getTile(row, column).state : TileState.Empty;
		upgrades.forEach(delegate(Upgrade upgrade) {
			upgrade.onNextPowerPhase(board, new NextPowerPhaseEvent(string.Empty, row, column));
		});
		destroyGem(gem, row, column, board, Gem.Action.RowOrColumn, GemBreakCause.NormalMatch, new Gem[0], tileStateBeforeRemovingLocks);
	}
}

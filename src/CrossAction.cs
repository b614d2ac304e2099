/*
 * Clears the target's whole row and then its whole column with RowOrColumnAction's blasts, asks
 * for a fall check next tick and reports one break event at the target.
 */
using UnityEngine;

public class CrossAction : SpecialGemAction
{
	public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
	{
		RowOrColumnAction rowOrColumnAction = new RowOrColumnAction();
		
		rowOrColumnAction.horizontalBlast(board, targetPosition, upgrades);
		rowOrColumnAction.verticalBlast(board, targetPosition, upgrades);

		GameController.instance.checkForFallNextTick = true;

		EventController.submitEvent(new SingleGemBreakEvent(targetPosition, GemType.PowerGemMatchL));
	}
}

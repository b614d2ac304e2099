/*
 * Clears every gem on the board whose type, ignoring power, equals one chosen type. That type is
 * the board's cached gem type, which is consumed and reset to NotSet, or else a random neighbour
 * of the target; if it is a special gem, nothing happens. Matching gems on tiles that don't block
 * matches are collected first and then destroyed one by one with the full set attached. Upgrades
 * are notified for every matching cell, even when its gem is kept.
 */
using System.Collections.Generic;

public class BombAction : SpecialGemAction
{
	public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
	{
		GemType lastCached = board.lastCachedGemType;
		board.lastCachedGemType = GemType.NotSet;
		if(lastCached == GemType.NotSet) {
			lastCached = getRandomNeighbourNotNull(board, targetPosition);
		}
		if(lastCached.typeIgnorePower().isSpecialGem())
		{
			return;
		}
		EventController.submitEvent(new SingleGemBreakEvent(new BoardPosition(targetPosition.row, targetPosition.column), GemType.PowerGemMatch5 , lastCached));
		List<Gem> affected = new List<Gem>();
		for (int r = 0; r < board.height; ++r)
		{
			for (int c = 0; c < board.width; ++c)
			{
				Gem gem = board.getGem(r, c);
				
				if (gem == null)
				{
					continue;
				}
				
				if (gem.type.typeIgnorePower() == lastCached.typeIgnorePower())
				{
					if (!gem.assignedBoardSpace.tile.state.BlockMatch() && gem.type.canBeDestroyed())
					{
						affected.Add(gem);

					}
					upgrades.forEach(delegate(Upgrade upgrade) {
						upgrade.onNextPowerPhase(board, new NextPowerPhaseEvent(string.Empty, r, c));
					});
				}
			}
		}
		var nearby = affected.ToArray();

		affected.forEach(delegate (Gem gem)
		{
			GemBreakCause cause = GemBreakCause.Bomb;
			// The gem at the source position is reported as a normal match rather than a bomb
			// break.
			if(sourcePosition != null && sourcePosition.row == gem.row && sourcePosition.column == gem.column) {
				cause = GemBreakCause.NormalMatch;
			}
			TileState tileStateBeforeRemovingLocks = board.getTile(gem.row, gem.column).state;
			destroyGem(gem, gem.row, gem.column, board, Gem.Action.Exploding3x3, cause, nearby, tileStateBeforeRemovingLocks);
		});
		GameController.instance.checkForFallNextTick = true;
	}

	private GemType getRandomNeighbourNotNull(Board board, BoardPosition position)
	{
		// Each non-null gem in the 3x3 block overwrites the result; a 10% chance per cell returns
		// early once a type is known, otherwise the last one found wins.
		GemType gemType = GemType.NotSet;
		for (int r = position.row - 1; r <= position.row + 1; ++r)
		{
			for (int c = position.column - 1; c <= position.column + 1; ++c)
			{
				Gem gem = board.getGem(r, c);
				if (gem != null)
				{
					gemType = gem.type;
				}
				if (UnityEngine.Random.value < 0.1f && gemType != GemType.NotSet)
				{
					return gemType;
				}
			}
		}	
		return gemType;
	}
}

/*
 * Removes up to eight destroyable gems in a widening wedge that starts at the target position and
 * sweeps along the swipe direction. run resets the counters, copies the target into a moving
 * cursor and picks verticalBlast or horizontalBlast. Each pass of those loops does three things:
 * it removes a strip of currentBlastWidth cells from the cursor, widens the strip by one, and
 * steps the cursor, turning back at the board edge. removeGem counts each gem it actually removes,
 * and both the loops and the strip methods stop once that count reaches MAX_TILES.
 */
using UnityEngine;

public class BlastAction : SpecialGemAction
{
	private const int MAX_TILES = 8;
	
	/// <summary>
	/// Counts gems actually removed in this run; the loops and strip methods share it, so the cap
	/// holds across strips.
	/// </summary>
	private int currentTilesBlasted;
	private int currentBlastWidth;
	
	private BoardPosition startPos;
	private BoardPosition currentPos;

	public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
	{
		reset();
		startPos = targetPosition;
		// A new position is built so that moving the cursor leaves startPos and the caller's
		// targetPosition unchanged.
		currentPos = new BoardPosition(startPos.row, startPos.column);

		if (direction == Direction.Up || direction == Direction.Down)
		{
			verticalBlast(board, direction);
		}
		else
		{
			horizontalBlast(board, direction);
		}
		GameController.instance.checkForFallNextTick = true;
	}

	private void reset()
	{
		currentTilesBlasted = 0;
		currentBlastWidth = 1;
	}

	private void verticalBlast(Board board, Direction direction)
	{
		// The loop ends once MAX_TILES destroyable gems are removed or none remain on the board.
		while (currentTilesBlasted < MAX_TILES && countDestroyableGems(board) > 0)
		{
			nextRow(board);
			// Strips grow as 1, 2, 3, 4 cells, so four strips can reach the cap of eight (1+2+3 =
			// 6, then two more from the fourth strip).
			currentBlastWidth++;
			
			if (direction == Direction.Up)
			{
				currentPos.row--;
				if (currentPos.row < 0)
				{
					// Stepping past the top row is undone, and the sweep carries on downward from
					// the edge row.
					currentPos.row++;
					direction = direction.Opposite();
				}
			}
			else
			{
				currentPos.row++;
				if (currentPos.row >= board.height)
				{
					currentPos.row--;
					direction = direction.Opposite();
				}
			}
			
			if (Random.value > 0.5f)
			{
				currentPos.column--;
			}
		}
	}

	private void horizontalBlast(Board board, Direction direction)
	{
		while (currentTilesBlasted < MAX_TILES && countDestroyableGems(board) > 0)
		{
			nextColumn(board);
			currentBlastWidth++;
			
			if (direction == Direction.Left)
			{
				currentPos.column--;
				if (currentPos.column < 0)
				{
					currentPos.column++;
					direction = direction.Opposite();
				}
			}
			else
			{
				currentPos.column++;
				if (currentPos.column >= board.width)
				{
					currentPos.column--;
					direction = direction.Opposite();
				}
			}
			
			if (Random.value > 0.5f)
			{
				currentPos.row--;
			}
		}
	}

	private void nextRow(Board board)
	{
		for (int i = 0; i < currentBlastWidth; ++i)
		{
			removeGem(board, currentPos.row, currentPos.column + i);
			if (currentTilesBlasted >= MAX_TILES)
			{
				return;
			}
		}
	}

	private void nextColumn(Board board)
	{
		for (int i = 0; i < currentBlastWidth; ++i)
		{
			removeGem(board, currentPos.row + i, currentPos.column);
			if (currentTilesBlasted >= MAX_TILES)
			{
				return;
			}
		}
	}

	private int countDestroyableGems(Board board)
	{
		int count = 0;
		for (int r = 0; r < board.height; ++r)
		{
			for (int c = 0; c < board.width; ++c)
			{
				Gem gem = board.getGem(r, c);
				if (gem != null && gem.type.canBeDestroyed())
				{
					++count;
				}
			}
		}
		return count;
	}

	private void removeGem(Board board, int r, int c)
	{
		Gem gem = board.getGem(r, c);

		if (gem == null || !gem.type.canBeDestroyed())
		{
			return;
		}

		gem.onMatch(Gem.Action.Snake, null, null, null, Direction.Down);
		board.setGem(null, r, c);
		EventController.submitEvent(new SingleGemBreakEvent(r, c, gem.type));
		++currentTilesBlasted;
	}
}

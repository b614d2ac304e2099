using System;
using UnityEngine;

/*
 * Provides functionality for the keyfills to behave differently than the other games.
 * 
 * - spawnNewGem is being adjusted so that within the first three refills after collecting a key there will be no new key
 * - Change in IsGameWon(), where the lock should be opened after the required number of keys have been collected.
 */
public class GameModeControllerLockAndKey : GameModeControllerNormal
{
    private int currentSpawnCount = 0; // Counter for the number of refills after a key was just collected
    private int nextSpawn = 3; // Point of the next refill to spawn a key; gets re-rolled after each one that spawned a key

	public GameModeControllerLockAndKey() {}

    public override GemAction spawnNewGem(BoardSpace space, Level currentLevel, Board board)
    {
        int numKeysOnBoard = calculateAmountOfKeysOnBoard(board);
        GemType replacementType = BoardFillUtility.findAppropriateGemType(board, currentLevel, -1, space.column);

		// Below the minimum, a key is forced on every nextSpawn+1th refill.
		if (numKeysOnBoard < currentLevel.minimumNumberOfKeys) {
            if (this.currentSpawnCount < this.nextSpawn) {
                this.currentSpawnCount++; // Do not spawn a key, because not enough refills yet.
            }
            else {
                this.currentSpawnCount = 0;
                // Random.value is between 0 and 1, so the cast gives 3 to 11 and on rare occasions
                // 12.
                this.nextSpawn = (int)(UnityEngine.Random.value * 9 + 3); // After 3-11 free refills, the next one will spawn a key
                // No key is spawned once the game is won, but the counter is still reset.
                if (!IsGameWon())
                {
                    replacementType = GemType.Key;
                }
            }
		}
		else if (numKeysOnBoard >= currentLevel.minimumNumberOfKeys && numKeysOnBoard < currentLevel.maximumNumberOfKeys && UnityEngine.Random.value < 0.08f) {
            if (!IsGameWon())
            {
                replacementType = GemType.Key;
            }
            // Reset even when no key spawns because the game is already won.
            this.currentSpawnCount = 0;
		}

		space.gem = new Gem(space);
		space.gem.type = replacementType;
		
		EventController.submitEvent(new AwaitingAnimationCompletedEvent(space.position));
		
		GemAction act = new GemAction(GemAction.GemActionType.Created);
		act.setSourcePos(-1, space.column);
		act.setTargetPos(space.row,space.column);
		act.createType = space.gem.type;
		return act;
	}

	/**
	 * goes through the board and counts all gems that are keys,
	 * returns that number
	 **/
	private int calculateAmountOfKeysOnBoard(Board board) {
		int count = 0;
		// Every cell is visited, width times height calls to getGem.
		for(int i=0; i < board.height; i++) {
			for(int j=0; j < board.width; j++) {
				Gem currentGem = board.getGem(i, j);
				if(currentGem != null && currentGem.type == GemType.Key) {
					count++;
				}
			}
		}
		return count;
    }

	/// Determines whether the game is lost. Normal mode checks if there are no matches left.
    /// @param looseCause returns the cause of why the game is lost this frame
    public override bool IsGameLost (out LooseCause looseCause)
    {
        return base.IsGameLost (out looseCause);
    }
	
	/// Determines whether the game is won
	public override bool IsGameWon () {
        // Pending animations hold off the win, so the last key can finish animating first.
        if (!GameController.instance.isAnimationPending()
            && GameController.instance.numKeysUsed >= GameController.instance.currentLevel.numberOfKeysOnLock)
        {
            return true;
        }
		// m_ForceWin wins the game whatever the number of keys.
		if( GameController.instance.m_ForceWin )
			return true;
        return false;
	}

	public override float GetAnalogClockValue () {
		return base.GetAnalogClockValue ();
	}
}

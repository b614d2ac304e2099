/*
 * Swaps two neighbouring board spaces as a power. Activation waits for a "blocker-swap" step. A
 * "blocker-swapped" step gives a cell and a direction, checks that the swap is allowed and within
 * any tutorial restriction, exchanges the two spaces, sends a swap event and lets each upgrade
 * react. A match check is requested one second later through a coroutine. Under a restricted
 * interaction, a 0.2 second tween judges acceptance from the live board after the swap.
 * ShouldBounce uses phase and the chosen cell to decide which spaces bounce.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PowerSlidePuzzle : UseLimitedPower
{
    /// <summary>
    /// Phase 1 bounces empty tiles; phase 2 bounces tiles next to the chosen cell.
    /// </summary>
    private int phase = 1;
    /// <summary>
    /// -1 marks that no cell has been chosen.
    /// </summary>
    private int chosenR = -1;
    private int chosenC = -1;
	
    public PowerSlidePuzzle(Power power, Upgrade[] upgrades) : base (PowerType.SlidePuzzle, power.assignedGemType, power.initialGemsNeeded, power.incrementalGemsValue, power.amount, power.parameter, upgrades)
    {
    }

    public override bool canBeCancelled {
        get {
            return true;
        }
    }

    public bool onTouchBegin (Vector2 ScreenPos)
    {
        return true;
    }

    /// <summary>
    /// Spaces without a tile never bounce, and phases other than 1 and 2 bounce nothing.
    /// </summary>
    public bool ShouldBounce (BoardSpace space)
    {
        if (space == null)
            return false;

        if (space.tile == null)
            return false;

        if (phase == 1)
        {
            return space.tile.state == TileState.Empty;
        }
        else if (phase == 2)
        {
			// Bounces only non-empty tiles one orthogonal step from the chosen cell. With the
			// chosen cell at row 2, column 3, the space at (2,4) gives 0 + 1 = 1 and bounces,
			// while the diagonal (3,4) gives 2 and does not.
			if (Mathf.Abs(space.column - chosenC) + Mathf.Abs(space.row - chosenR) == 1 && space.tile.state != TileState.Empty)
                return true;
			
			return false;
        }

        return false;
    }
	
	public override bool canCurrentlyBeUsed {
		get {
			Board board = GameController.instance.currentBoard;
			
			for(var r = 0; r < board.height; r++) {
				for(var c = 0; c < board.width; c++) {
					var tile = board.getTile(r,c);

                    if (tile == null)
                        continue;

                    if (tile.state == TileState.Empty)
						return true;
				}
			}

            return true;
		}
	}

    protected override AwaitingNextPowerPhaseEvent onActivateInternal ()
    {
        return new AwaitingNextPowerPhaseEvent(this.type, "blocker-swap");
    }
	
	protected override AwaitingNextPowerPhaseEvent onNextPhaseInternal (NextPowerPhaseEvent e)
	{
        if(e.action.Equals("blocker-swapped"))
        {
            // only swap if it is actually possible
            int r = e.row;
            int c = e.column;
            Direction direction = e.direction;

            int targetR = e.row;
            int targetC = e.column;

            // Up and Down change the row, Left and Right change the column. Row 4, column 2 moving
            // Up targets (3,2).
            if (Direction.Up == direction)
                targetR--;
            if (Direction.Down == direction)
                targetR++;
            if (Direction.Left == direction)
                targetC--;
            if (Direction.Right == direction)
                targetC++;

            StartRestrictedInteractionEvent rest = GameController.instance.currentRestrictedInteraction;

            // A swap that is not allowed cancels the power and drops any restriction.
            if (!canTileBeSwapped(r, c, direction))
            {
                if (rest != null)
                    GameController.instance.currentRestrictedInteraction = null;

                EventController.submitEvent(new CancelPowerEvent(this.type, false));
                return null;
            }

            if (rest != null)
            {
                // isContained takes the column first. Both the source cell and the target cell
                // must lie inside the allowed area.
                if (!rest.allowedArea.isContained(c, r) || !rest.allowedArea.isContained(targetC, targetR))
                {
                    GameController.instance.currentRestrictedInteraction = null;

                    EventController.submitEvent(new CancelPowerEvent(this.type, false));
                    return null;
                }
            }

            // The swap below runs at once. The tween callback fires 0.2 seconds later, so
            // findMatches sees the swapped board; it then clears the restriction, destroys its
            // temporary GameObject and reports accepted or rejected.
            if (rest != null)
            {
                GameObject go = new GameObject();
                LeanTween.value(go, 0f, 1f, 0.2f).setOnComplete(() =>
                {
                    bool hasMatches = GameController.instance.currentBoard.findMatches(false).Count > 0;
                    GameController.instance.currentRestrictedInteraction = null;
                    go.Destroy();

                    if (hasMatches)
                    {
                        EventController.submitEvent(new UserInteractionAcceptedEvent());
                    }
                    else
                    {
                        EventController.submitEvent(new UserInteractionRejectedEvent());
                    }

                });
            }
            
            Board board = GameController.instance.currentBoard;
            BoardSpace one = board.getBoardSpace(r, c);
            BoardSpace two = board.getBoardSpace(r, c, direction);

            // The destination comes from the neighbour space returned by getBoardSpace, and the
            // two spaces then trade positions.
            int destR = two.row;
            int destC = two.column;

            board.setBoardSpace(one, destR, destC);
            board.setBoardSpace(two, r, c);

            // delay before checkMatches after the "setBoardSpace" step
            // so delaying the promtForCheck allows animations to completely finish
            MainGameScreen.Instance.StartCoroutine(promtForCheckAfter1sec());

            EventController.submitEvent (new BoardSpaceSwappedEvent(r, c, destR, destC));

            // Each upgrade gets the board after the swap together with the original event, so a
            // LockBreakerUpgrade acts on the event's row and column.
            upgrades.forEach((upgrade) => {
                upgrade.onNextPowerPhase(board, e);
            });

        }

        // onFinish runs for every action, including ones this method does not handle.
        onFinish();
        return null;
	}

    /// <summary>
    /// Waits one second so swap animations can finish before the controller checks for matches.
    /// </summary>
    private IEnumerator promtForCheckAfter1sec() {
        yield return new WaitForSeconds(1f);
        GameController.instance.checkMatchesNextTick = true;
        yield break;
    }

    /// <summary>
    /// A swap is refused when either space is missing, when both tiles have the same state, or when
    /// either tile is a KeyedLock.
    /// </summary>
    private bool canTileBeSwapped(int r, int c, Direction dir)
    {
        BoardSpace one = GameController.instance.currentBoard.getBoardSpace(r, c);
        BoardSpace two = GameController.instance.currentBoard.getBoardSpace(r, c, dir);

        // can't switch float with empty
        if (one == null || two == null)
            return false;

        // don't switch tiles with same type or keyedlocks with other things. we don't wan't to complicate things
        if (one.tile.state == two.tile.state || one.tile.state == TileState.KeyedLock || two.tile.state == TileState.KeyedLock)
            return false;

        return true;
    }



}

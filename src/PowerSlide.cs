/*
 * Slides the contents of a chosen area with wrap-around as a power with several steps. Activation
 * waits for an area ("slide-choose"). An "areaChosen" step checks the tutorial restriction and
 * locks, then waits for an offset ("slide-slide"). A "slideChosen" step moves every space in the
 * area by that offset and finishes the power. Under a restricted interaction the slide is tried on
 * a board clone first, and the live board changes only if the clone shows matches.
 * computeTargetAfterMove holds the wrap-around arithmetic that slideTiles applies to each space.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PowerSlide : SingleUseLimitedPower
{

    /// <summary>
    /// canBeCancelled compares phases by declaration order, so only Finishing, the last value,
    /// rules out a cancel.
    /// </summary>
    public enum Phase { Initial, AreaChosen, Dragging, Finishing }
    private Phase m_Phase = Phase.Initial;

    // remember on which area, sliding shall work
    private Area currentArea = null;

    public PowerSlide (bool rowMode, PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades) :
            base(type, assignedGemType, initial, incremental, amount, parameter, upgrades) {}

    /// <summary>
    /// Returns true in every phase, so matching is reported as blocked whenever this power is
    /// asked.
    /// </summary>
    public override bool BlockMatches {
        get {
            return true;
        }
    }

    public override bool BlockFalling {
        get {
            return true;
        }
    }

    public override bool canBeCancelled {
        get {
            return base.canBeCancelled && m_Phase < Phase.Finishing;
        }
    }

    protected override void ForceFinish() {
        base.ForceFinish();
    }

    /// <summary>
    /// Each activation forgets any earlier area and waits for the "slide-choose" step.
    /// </summary>
    protected override AwaitingNextPowerPhaseEvent onActivateInternal ()
    {
        currentArea = null;

        return new AwaitingNextPowerPhaseEvent(this.type, "slide-choose");
    }

    protected override AwaitingNextPowerPhaseEvent onNextPhaseInternal (NextPowerPhaseEvent e)
    {
        if(e.action.Equals("areaChosen")){
            // The area is stored first; a failed check below submits CancelPowerEvent and returns
            // null.
            currentArea = e.area;

            // check if interaction is allowed (piece of tutorial)
            StartRestrictedInteractionEvent rest = GameController.instance.currentRestrictedInteraction;
            if (rest != null) {
                // During a restricted (tutorial) interaction, only the exact allowed area is
                // accepted.
                if (!rest.allowedArea.Equals(currentArea)) {
                    GameController.instance.currentRestrictedInteraction = null;
                    // nothing changed so we can cancel the submit the cancel event
                    EventController.submitEvent(new CancelPowerEvent(this.type, false));

                    return null;
                }
            }

            // An area containing a lock cannot slide.
            if(GameController.instance.currentBoard.isLockInArea(currentArea)){
                GameController.instance.currentRestrictedInteraction = null;
                // nothing changed so we can cancel the submit the cancel event
                EventController.submitEvent(new CancelPowerEvent(this.type, false));

                return null;
            }

            return new AwaitingNextPowerPhaseEvent(this.type, "slide-slide");
        }else if(e.action.Equals("slideChosen")){
            // An offset that is a multiple of 8, 0 included, cancels without moving anything: 16
            // cancels, while 9 goes on.
            if(e.param % 8 == 0){
                GameController.instance.currentRestrictedInteraction = null;
                // nothing changed so we can cancel the submit the cancel event
                EventController.submitEvent(new CancelPowerEvent(this.type, false));

                return null;
            }

            StartRestrictedInteractionEvent rest = GameController.instance.currentRestrictedInteraction;
            // The restriction is cleared before the clone result is known. Without matches, both a
            // rejected event and a cancel event are sent and the live board is left as it was.
            if (rest != null) {
                Board clone = GameController.instance.currentBoard.createClone();
                slideTiles(clone, e.param, false);
                GameController.instance.currentRestrictedInteraction = null;
                if(clone.findMatches(true).Count > 0){
                    EventController.submitEvent(new UserInteractionAcceptedEvent());
                }else{
                    EventController.submitEvent(new UserInteractionRejectedEvent());

                    // nothing changed so we can cancel the submit the cancel event
                    EventController.submitEvent(new CancelPowerEvent(this.type, false));

                    return null;
                }
            }
            // The real slide runs with events, then base.onFinish ends the power; the
            // "slideChosen" step never waits for a further phase.
            slideTiles(GameController.instance.currentBoard, e.param);

            currentArea = null;

            // we will no longer wait for confirmation
            base.onFinish();
        }
        return null;
    }

    /// <summary>
    /// Builds the list of spaces in the area row by row, then moves each one to its target.
    /// sendEvents false is used for clone trials.
    /// </summary>
    private void slideTiles(Board board, int offset, bool sendEvents = true) {
        List<BoardSpace> boardSpaces = new List<BoardSpace>();
        // Both bounds are inclusive: startY through endY and startX through endX.
        for (int r = currentArea.startY; r <= currentArea.endY; r++) {
            for (int c = currentArea.startX; c <= currentArea.endX; c++) {
                boardSpaces.Add(board.getBoardSpace(r, c));
            }
        }
        for (int i = 0; i < boardSpaces.Count; i++) {
            BoardSpace space = boardSpaces[i];
            int r = space.row;
            int c = space.column;
            Vector2 targetAfterMove = computeTargetAfterMove(r, c, currentArea, offset);
            board.setBoardSpace(space, (int) targetAfterMove.y, (int) targetAfterMove.x);
            if (sendEvents) {
                EventController.submitEvent(new AwaitingAnimationCompletedEvent(new BoardPosition((int) targetAfterMove.y, (int) targetAfterMove.x)));
            }
        }
        // A single AreaSlidedEvent follows all the per-space animation events.
        if (sendEvents) {
            EventController.submitEvent(new AreaSlidedEvent(currentArea, offset));
        }
    }

    // - I called currentR and currentC not currentX and currentY because Board Space Position Convention 2(see BoardSpace.cs)
    public static Vector2 computeTargetAfterMove(int currentR, int currentC, Area area, int offset)
    {
        // An area wider than it is tall slides along columns; a square or taller area slides along
        // rows.
        bool horizontal = area.width > area.height;
        int size = horizontal ? area.width : area.height;

        // The offset is reduced modulo size but keeps its sign: size 8 with offset -10 gives -2,
        // and offset 3 stays 3.
        int signedOffset = (int)Mathf.Sign(offset) * (Mathf.Abs(offset) % (size));

        // The returned Vector2 is (x=column, y=row), which matches how callers read it.
        int col = currentC;
        int row = currentR;
        if (horizontal)
        {
            col += signedOffset;
            // Wrap-around: with size 8, column 6 plus 3 is 9, which becomes 1; column 1 minus 2 is
            // -1, which becomes 7.
            if (col < 0)
                col += size;
            else if (col >= size)
                col %= size;
        }
        else
        {
            row += signedOffset;
            if (row < 0)
                row += size;
            else if (row >= size)
                row %= size;
        }

        return new Vector2(col, row);
    }
}

/*
 * Rotates an area of the board as a power with several steps. Activation waits for an area
 * ("rotate-choose"). An "areaChosen" step checks the tutorial restriction and locks, then waits
 * for an angle ("rotate-rotate"). A "rotationChosen" step moves every space of the area to its
 * rotated position. currentArea carries the chosen area between steps and is cleared after a
 * rotation or a cancel. Under a restricted interaction the rotation is first tried on a board
 * clone to decide acceptance. After rotating, it requests a match check on the next tick and
 * finishes the other rotate powers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PowerRotate : SingleUseLimitedPower
{
    /// <summary>
    /// canBeCancelled compares phases by declaration order, so only Finishing rules out a cancel.
    /// </summary>
    public enum Phase { Initial, AreaChosen, Dragging, Finishing }
	private Phase m_Phase = Phase.Initial;
	
	// remember on which area, scrolling shall work
    private Area currentArea = null;
    private PowerMovementRoot m_Root;
    private int rotationSize = 2;
    private GameObject m_SelectRoot = null;


    public PowerRotate (Power powerData, Upgrade[] upgrades) :
            base (powerData.type, powerData.assignedGemType, powerData.initialGemsNeeded, powerData.incrementalGemsValue, powerData.amount, powerData.parameter, upgrades)
	{
        // Only the three rotate types are accepted; any other type throws ApplicationException
        // before rotationSize is set.
        if(type != PowerType.Rotate2 && type != PowerType.Rotate3 && type != PowerType.Rotate4){
            throw new ApplicationException("PowerRotate must be either PowerType.Rotate2, PowerType.Rotate3 or PowerType.Rotate4! Was given: " + type);
        }
		
		// Rotate2, Rotate3 and Rotate4 map to a rotationSize of 2, 3 and 4.
		if(type == PowerType.Rotate2)
            rotationSize = 2;
        else if(type == PowerType.Rotate3)
            rotationSize = 3;
        else if(type == PowerType.Rotate4)
            rotationSize = 4;
	}

    /// <summary>
    /// Returns true in every phase, so matches are reported as blocked whenever this power is
    /// asked; after a rotation, rotationChosenPhase sets checkMatchesNextTick.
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
    
	/// <summary>
	/// Turns cell (r, c) about the centre of the area, where the centre is start plus half of size
	/// on each axis, and returns the nearest whole cell as (x = column, y = row).
	/// </summary>
	public static Vector2 computeTargetAfterRotation(int r, int c, int angle, Area area)
	{
		float areaCenterX = area.startX + area.size / 2.0f;
		float areaCenterY = area.startY + area.size / 2.0f;

        Vector2 shifted = new Vector2(c - areaCenterX, r - areaCenterY);
		
        // AngleAxis about Vector3.forward turns a positive angle counter-clockwise in the x/y
        // plane. At 90 degrees, an offset of (-1, -1) from the centre becomes (1, -1).
        shifted = Quaternion.AngleAxis(angle, Vector3.forward) * shifted;

        // Rounding snaps float results such as 0.9999 back to whole cell indices.
        return new Vector2(Mathf.Round(shifted.x + areaCenterX), Mathf.Round(shifted.y + areaCenterY));
    }

    /// <summary>
    /// After the base clean-up, it hides and drops the drag root before destroying its GameObject,
    /// then destroys the selection root.
    /// </summary>
    protected override void ForceFinish() {
        base.ForceFinish();
        if(m_Root != null) {
            m_Root.gameObject.SetActive(false);
            m_Root.Drop();
            UnityEngine.Object.Destroy(m_Root.gameObject);
        }
        if(m_SelectRoot != null) {
            UnityEngine.Object.Destroy(m_SelectRoot);
            m_SelectRoot = null;
        }
    }

    /// <summary>
    /// Each activation starts with no area chosen and waits for the "rotate-choose" step.
    /// </summary>
    protected override AwaitingNextPowerPhaseEvent onActivateInternal ()
	{
        currentArea = null;
		
		return new AwaitingNextPowerPhaseEvent(this.type, "rotate-choose");
	}
	
	protected override AwaitingNextPowerPhaseEvent onNextPhaseInternal (NextPowerPhaseEvent e)
	{
        // Any other action returns null without touching the board.
        if(e.action.Equals("areaChosen")){
            return areaChosenPhase(e);
		}else if(e.action.Equals("rotationChosen")){
            return rotationChosenPhase(e);
		}else{
			return null;
        }
    }

    private AwaitingNextPowerPhaseEvent areaChosenPhase(NextPowerPhaseEvent e) {
        // The area is stored before the checks; cancelPower clears it again when a check fails.
        currentArea = e.area;

        // check if interaction is allowed (piece of tutorial)
        StartRestrictedInteractionEvent rest = GameController.instance.currentRestrictedInteraction;
        if (rest != null) {
            // During a restricted (tutorial) interaction, only the exact allowed area may be
            // rotated; any other area cancels the power.
            if (!rest.allowedArea.Equals(currentArea)) {
                return cancelPower();
            }
        }

        // An area that contains a lock cannot be rotated, so the power is cancelled.
        if(GameController.instance.currentBoard.isLockInArea(currentArea)){
            return cancelPower();
        }

        return new AwaitingNextPowerPhaseEvent(this.type, "rotate-rotate");
    }
    private AwaitingNextPowerPhaseEvent rotationChosenPhase(NextPowerPhaseEvent e) {
        // An angle of 0 or 360 degrees leaves every cell in place, so it cancels instead of
        // rotating.
        if(e.param == 0 || e.param == 360){
            return cancelPower();
        }

        List<BoardSpace> boardSpaces = GameController.instance.currentBoard.getBoardSpaces(currentArea);

        // With a restricted interaction, the rotation is first run on a clone without events. If
        // the clone has matches, the interaction is accepted and the real board is rotated below;
        // otherwise it is rejected, the power is cancelled and the live board stays as it was.
        if(GameController.instance.currentRestrictedInteraction != null){
            // we shall not change gems until the interaction is fully accepted or not
            Board clone = GameController.instance.currentBoard.createClone();
            executeRotation(clone, e.param, false);

            bool hasMatches = clone.findMatches(true).Count > 0;
            if(hasMatches){
                EventController.submitEvent(new UserInteractionAcceptedEvent());
            }else{
                EventController.submitEvent(new UserInteractionRejectedEvent());
                cancelPower();
                return null;
            }
        }

        // The real rotation sends one AwaitingAnimationCompletedEvent per moved space, followed by
        // a single AreaRotatedEvent.
        executeRotation(GameController.instance.currentBoard, e.param);
        EventController.submitEvent (new AreaRotatedEvent(currentArea, e.param));

        GameController.instance.checkMatchesNextTick = true;

        currentArea = null;

        // Workaround if the player is using an rotate power and then immediately a
        // higher ranked rotation power. For e.g. if the player is using a Rotate4 and then
        // invokes a Rotate3 the Rotate3 will not finish so the player can't press the justice-meter
        rotateToolCombinationWorkaroundForFinish();

        // we will are not waiting anything
        return null;
    }

    /// <summary>
    /// Calls onFinish on each other rotate type found in the board's power table, skipping this
    /// power's own type.
    /// </summary>
    private void rotateToolCombinationWorkaroundForFinish() {
        Dictionary<PowerType, PowerBase> powers = GameController.instance.currentBoard.getPowers();

        if (powers.ContainsKey(PowerType.Rotate2) && this.type != PowerType.Rotate2)
            powers[PowerType.Rotate2].onFinish();

        if (powers.ContainsKey(PowerType.Rotate3) && this.type != PowerType.Rotate3)
            powers[PowerType.Rotate3].onFinish();

        if (powers.ContainsKey(PowerType.Rotate4) && this.type != PowerType.Rotate4)
            powers[PowerType.Rotate4].onFinish();
    }

    /// <summary>
    /// The spaces are collected before any move, so the loop works through a fixed list rather than
    /// rereading board positions that earlier moves have already overwritten. sendEvents is false
    /// for the clone trial.
    /// </summary>
    private void executeRotation(Board board, int angle, bool sendEvents = true) {
        List<BoardSpace> boardSpaces = board.getBoardSpaces(currentArea);
        for (int i = 0; i < boardSpaces.Count; i++) {
            BoardSpace space = boardSpaces[i];
            int r = space.row;
            int c = space.column;
            Vector2 targetAfterRotation = computeTargetAfterRotation(r, c, angle, currentArea);
            // setBoardSpace takes the row before the column, so y comes before x.
            board.setBoardSpace(space, (int)targetAfterRotation.y, (int)targetAfterRotation.x);
            if (sendEvents) {
                EventController.submitEvent(new AwaitingAnimationCompletedEvent(new BoardPosition((int)targetAfterRotation.y, (int)targetAfterRotation.x)));
            }
        }
    }
    /// <summary>
    /// Clears any restricted interaction, submits CancelPowerEvent and forgets the area. It returns
    /// null so phase handlers can return its result directly.
    /// </summary>
    private AwaitingNextPowerPhaseEvent cancelPower() {
        GameController.instance.currentRestrictedInteraction = null;

        // nothing changed so we can cancel the submit the cancel event
        EventController.submitEvent(new CancelPowerEvent(this.type, false));

        currentArea = null;
        
        return null;
    }


}

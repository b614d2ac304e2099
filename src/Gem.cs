/*
 * A board gem with a type, a special action and match state. onMatch consumes it: when the
 * triggering action allows, it runs the gem's special action through UpgradeSystem and
 * SpecialGemAction, and it lengthens the global time freeze for stopwatches. It then removes the
 * gem from its space or, when the tile blocks matching, leaves it and rearms it; either way the
 * tile is demoted. isMatchable and canFall gate the scans and falling, and update flips the
 * orientation of L power gems on a timer.
 */
using UnityEngine;

public class Gem : BoardSpacePiece {
    public enum Action {
        Normal, Exploding3x3, RowOrColumn, Cross, Snake, Bomb,
    };

    public enum Trigger {
        Match, Swap,
    };

    // Property
    public GemType type { get; set; }
    public Action action = Action.Normal;
    public bool taggedForMatch { get; set; }
    /// <summary>
    /// Set by onMatch and Match, and cleared again by onMatch only when the tile blocks the match.
    /// While it is set, the gem is neither matchable nor able to fall.
    /// </summary>
    public bool alreadyMatched { get; private set; }

    public float lastTouch = 0.0f;
    /// <summary>
    /// Time.time at which the next orientation flip is due; starting at 0 makes the first update
    /// flip at once.
    /// </summary>
    private float nextRotationCooldownValue = 0.0f;
    private float rotationCooldown = 2.0f;

    public bool isHorizontal = false;

    public Trigger m_Trigger = Trigger.Match;

    /// <summary>
    /// Off-board gem: the protected setters store column and row locally because no space is
    /// assigned.
    /// </summary>
    public Gem(int column, int row) {
        this.column = column;
        this.row = row;
    }

    public Gem(BoardSpace assignedBoardSpace) {
        this.assignedBoardSpace = assignedBoardSpace;
        type = GemType.NotSet;
    }

    public void update() {
        if (type != GemType.PowerGemMatchL)
            return;
        
        // Flips every rotationCooldown seconds of Time.time and announces the new orientation,
        // which needs an assigned board space for its position.
        if ( (nextRotationCooldownValue <= Time.time) ) {
            nextRotationCooldownValue = Time.time + rotationCooldown;
            isHorizontal = ! isHorizontal;
            EventController.submitEvent(new MatchLGemRotatedEvent(this.assignedBoardSpace.position, isHorizontal));
        }
    }

    public void onMatch(Action triggeredByAction = Action.Normal, Board board = null, BoardPosition sourcePosition = null, BoardPosition targetPosition = null, Direction direction = Direction.Down ) {
        // A second call returns at once, so a gem reached by several effects acts only once until
        // it is rearmed below.
        if (alreadyMatched)
            return;

        alreadyMatched = true;

        if (type != GemType.StopWatch && triggeredByAction.allowsSpecialGemTriggering()) {
            // Without an explicit target, the special action is aimed at this gem's own cell.
            if (targetPosition == null) {
                targetPosition = new BoardPosition(this.row, this.column);
            }
            Upgrade[] upgrades = UpgradeSystem.getUpgradesFor(type.from());
            SpecialGemAction gemAction = SpecialGemAction.byAction(action);
            gemAction.run(GameController.instance.currentBoard, sourcePosition, targetPosition, direction, upgrades);
        }

        if (type == GemType.StopWatch) {
            EventController.submitEvent(new SingleGemBreakEvent(new BoardPosition(this.row, this.column), type));
            float proposed_value = GameController.instance.gamePlayProperties.cascadiaStopWatchFreezeTime;
            // The freeze is only lengthened, never shortened: with 1.5 left and 3 configured it
            // becomes 3, and with 4 left it stays 4.
            if (proposed_value > GameController.instance.timeFreezeCooldown) {
                GameController.instance.timeFreezeCooldown = proposed_value;
            }
        }

        // A blocking tile keeps the gem and clears alreadyMatched, so a later match can reach it
        // again.
        if ( ! assignedBoardSpace.tile.state.BlockMatch() ) {
            assignedBoardSpace.gem = null;
            EventController.submitEvent(new AwaitingAnimationCompletedEvent(new BoardPosition(row, column)));
        } else {
            alreadyMatched = false;
        }
                
        // Runs in both branches, so every match on this cell moves the tile to its demoted state.
        assignedBoardSpace.tile.state = assignedBoardSpace.tile.state.DemotesTo();
    }

    /// <summary>
    /// Returns 0 on every path. Its only effect is to mark the gem matched, which it skips when the
    /// gem is already matched or is tagged and the style is Generic.
    /// </summary>
    internal int Match(MatchStyle matchStyle=MatchStyle.Generic) {
        if (alreadyMatched)
            return 0;

        if (taggedForMatch && matchStyle == MatchStyle.Generic)
            return 0;

        int numMatchFound = 0;
        alreadyMatched = true;

        return numMatchFound;
    }

    public bool isMatchable(bool ignoreAnimationState=false) {

        if (assignedBoardSpace != null
            && assignedBoardSpace.tile != null
            && assignedBoardSpace.tile.CannotMatch) {
            return false;
        }


        if (! ignoreAnimationState && GameController.instance.isAnimationPending(new BoardPosition(this.row, this.column)) ) {
            return false;
        }

        // Keys never match in the line scans; the key-and-lock scan checks them separately.
        return ! alreadyMatched && m_Trigger != Trigger.Swap && type != GemType.Key;
    }

    public bool canFall {
        get {
            return ! alreadyMatched
                   && ! GameController.instance.isAnimationPending(
                       new BoardPosition(this.row, this.column));
        }
    }

    /// <summary>
    /// Maps each power gem type to the action it fires; plain colours and unknown types give
    /// Normal.
    /// </summary>
    public Action actionByGemType() {
        switch (type) {
            case GemType.PowerGemMatch4Type1:
            case GemType.PowerGemMatch4Type2:
            case GemType.PowerGemMatch4Type3:
            case GemType.PowerGemMatch4Type4:
            case GemType.PowerGemMatch4Type5:
            case GemType.PowerGemMatch4Type6:
            case GemType.PowerGemMatch4Type7:
                return Gem.Action.Exploding3x3;
            case GemType.PowerGemMatch5:
                return Gem.Action.Bomb;
            case GemType.PowerGemMatchL:
                return Gem.Action.RowOrColumn;
            case GemType.PowerGemMatchT:
                return Gem.Action.Cross;
            case GemType.PowerGemMatchX:
                return Gem.Action.Snake;
            case GemType.Type1:
            default:
                return Gem.Action.Normal;
        }
    }
}

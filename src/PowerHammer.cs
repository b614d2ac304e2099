
/// <summary>
/// A single-use, cancellable power that waits for a board click after activation. On the next phase
/// it removes a destroyable gem from a normal or damaged tile, demotes the tile, schedules falling
/// and announces the break. A hit resets progress and counts the use. A miss clears the restricted
/// interaction and submits a CancelPowerEvent instead.
/// </summary>
public class PowerHammer : UseLimitedPower {

	public PowerHammer(Power powerData, Upgrade[] upgrades) 
		: base(PowerType.Hammer, powerData.assignedGemType, powerData.initialGemsNeeded, powerData.incrementalGemsValue, /*amount=*/"1", "N/A", upgrades) { }
		
	public GameController game {
		get {
			return GameController.instance;
		}
	}

	public Board board {
		get {
			return game.currentBoard;
		}
	}

	public override bool canBeCancelled {
		get {
			return true;
		}
	}

	protected override AwaitingNextPowerPhaseEvent onActivateInternal() {
		return new AwaitingNextPowerPhaseEvent(type, "space-click");
	}

	protected override AwaitingNextPowerPhaseEvent onNextPhaseInternal(NextPowerPhaseEvent e) {
		wasUsed = false;
		Tile tile = board.getTile(e.row, e.column);
		if (tile != null && (tile.state == TileState.Normal || tile.state == TileState.Damaged)) {
			Gem gem = board.getGem(e.row, e.column);
			if (gem != null && gem.type.canBeDestroyed()  ) {
				board.setGem(null, e.row, e.column);
				Tile parentTile = board.getTile(e.row, e.column);
				if (parentTile != null) {
					parentTile.state = parentTile.state.DemotesTo();
				}
				GameController.instance.checkForFallNextTick = true;
				// Every PowerBase listens for this event, so hitting a gem of a power's assigned
				// type also charges that power.
				EventController.submitEvent(new SingleGemBreakEvent(e.row, e.column, gem.type, GemBreakCause.Hammer));
				wasUsed = true;
			}
		}

		upgrades.forEach (upgrade => {
			upgrade.onNextPowerPhase(board, e);
		});

		if (wasUsed) {
			onFinish();
			onUse();
		} else {
			GameController.instance.currentRestrictedInteraction = null;
			EventController.submitEvent(new CancelPowerEvent(type, false));
		}
		return null;
	}

}

/// <summary>
/// Counts gems of the assigned type toward charging a power, taking them from the match and
/// single-gem-break events it registers for when constructed. Each reset raises the count needed by
/// the incremental value, so each charge is longer than the last. Subclasses override the virtual
/// hooks for activation phases, cancelling and finishing. Progress changes go out as
/// PowerProgressChangedEvent, and onDestroy unregisters the listeners.
/// </summary>
public class PowerBase : Power, Listener, MatchEventListener, SingleGemBreakEventListener {

	public int currentGemCount = 0;

	/// <summary>
	/// Counts how many times resetProgress has run; each run raises totalGemCountNeeded by
	/// incrementalGemsValue.
	/// </summary>
	private int resets = 0;
	public bool wasUsed = false;

	protected bool Failed = false;

	public System.Collections.Generic.List<Upgrade> upgrades = new System.Collections.Generic.List<Upgrade>();
	
	public PowerBase(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades) 
		: base(type, assignedGemType, initial, incremental, amount, parameter) {

		EventController.register<MatchEvent>(this);
		EventController.register<SingleGemBreakEvent>(this);

		this.upgrades.AddRange(upgrades);

		// Each upgrade gets its power back-reference before onInitialize runs, so initialization
		// code can already reach this power.
		for (int i = 0; i < this.upgrades.Count; i++) {

			Upgrade u = this.upgrades[i];

			u.power = this;
			u.onInitialize();

		}

	}

	public int totalGemCountNeeded {
		get {
			// With initial 10, incremental 5 and two resets, 10 + 5 * 2 = 20 gems are needed.
			return initialGemsNeeded + incrementalGemsValue * resets;
		}
	}

	public float progress {
		get {
			if (totalGemCountNeeded <= 0) {
				return 1f;	// prevent divide-by-zero
			}

			// Clamping keeps surplus gems from pushing progress above 1, because isReady compares
			// against exactly 1f.
			return UnityEngine.Mathf.Clamp01((float)currentGemCount / (float)(totalGemCountNeeded)) ;
		}
	}
	
	public bool isReady {
		get {
			return (progress == 1f) && canCurrentlyBeUsed;
		}
	}

	public void onDestroy() {
		EventController.unregisterAll (this);
	}

	public static bool isPowerAvailable(PowerType powerType) {

		switch(powerType) {
			case PowerType.SlidePuzzle:
				break;
		}

		return true;
	}

	public static bool CanPowerFixDeadlock(PowerType powerType) {
		return true; 
	}


	/* interface power */

	public virtual bool BlockMatches {
		get {
			return false;
		}
	}
	public virtual bool BlockFalling {
		get {
			return false;
		}
	}
	
	public virtual bool allowSwap {
		get {
			return false;
		}
	}

	public virtual bool canCurrentlyBeUsed {
		get {
			return true;
		}
	}

	public virtual bool canBeCancelled {
		get {
			return false;
		}
	}
	/// <summary>
	/// Only cancellable powers are marked as failed, but ForceFinish runs either way.
	/// </summary>
	public virtual void Cancel() {
		if (canBeCancelled) {
			Failed = true;
		}
		ForceFinish();
	}

	protected virtual void ForceFinish() { }
	
	protected virtual void onUse() { }

	public virtual bool IsFinished() {
		if (!canCurrentlyBeUsed) {
			return true;
		}
		return false;
	}
	
	public virtual bool Finish() {
		if (!Failed) {
			return true;
		}
		return false;
	}

	public virtual void onFinish() {
		resetProgress();
	}
	
	public virtual void update() {
	}

	public AwaitingNextPowerPhaseEvent onActivate() {
		return onActivateInternal();
	}
	
	public AwaitingNextPowerPhaseEvent onNextPhase(NextPowerPhaseEvent e) {
		return onNextPhaseInternal(e);
	}

	protected virtual AwaitingNextPowerPhaseEvent onActivateInternal() {
		return null;
	}

	protected virtual AwaitingNextPowerPhaseEvent onNextPhaseInternal(NextPowerPhaseEvent e) {
		return null;
	}


	/* MatchEventListener interface */
	public void onMatch(MatchEvent e) {
		// Progress is sampled before and after the count, so an event goes out only when the
		// clamped value changed; once progress reaches 1, further gems send nothing.
		float oldProgress = progress;

		e.affectedGems.forEach (gem => {
			// Both types pass through typeIgnorePower before they are compared.
			if (GemTypeExtensions.typeIgnorePower(gem.type) == GemTypeExtensions.typeIgnorePower(assignedGemType) ) {
				// new behaviour: each growing rock only counts for one complete gem
				++currentGemCount;
			}
		});

		upgrades.forEach (upgrade => {
			upgrade.onMatch(e);
		});

		if (oldProgress != progress) {
			EventController.submitEvent(new PowerProgressChangedEvent(type, progress, oldProgress));
		}
	}

	/* SingleGemBreakEventListener interface */
	public void onSingleGemBreak(SingleGemBreakEvent e) {
		float oldProgress = progress;

		if (GemTypeExtensions.typeIgnorePower(e.type) == GemTypeExtensions.typeIgnorePower(assignedGemType) ) {
			++currentGemCount;
		}


		if (oldProgress != progress) {
			EventController.submitEvent(new PowerProgressChangedEvent(type, progress, oldProgress));
		}
	}

	
	protected void resetProgress() {
		float oldProgress = progress;

		currentGemCount = 0;
		// After zeroing the count and raising the target, the new progress is 0 whenever the
		// target is positive, and the event reports it against the level just consumed.
		resets++;

		// Sending event that we consumed x gem(s) of our type.. 
		// This includes the last bits left over when the power gets finished.
		EventController.submitEvent(new PowerProgressChangedEvent(type, progress, oldProgress));
	}
}

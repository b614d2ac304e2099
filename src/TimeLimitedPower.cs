/// <summary>
/// A power that stays active for a duration read from finalAmount at activation. It adds frame time
/// in update and reports the remaining share as progress every frame.
/// </summary>
public class TimeLimitedPower : PowerBase {

	public float m_TimeElapsed = 0;
	public float m_TotalTime = 10f;	// default value in case it is not set.

	public TimeLimitedPower(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades) 
		: base(type, assignedGemType, initial, incremental, amount, parameter, upgrades) { }

	public override bool canBeCancelled {
		get {
			return false;
		}
	}

	public bool isFinished() {
		if (base.IsFinished ()) {
			return true;
		}
		return m_TimeElapsed >= m_TotalTime;
	}

	public virtual bool TimeCountDown {
		get {
			return true;
		}
	}

	public override void update () {
		if(TimeCountDown) {
			m_TimeElapsed += UnityEngine.Time.deltaTime;
		}
		if (isFinished()) {
			EventController.submitEvent(new PowerFinishedEvent(type));
			base.onFinish();
		}

		// The remaining fraction: 10 s total with 2.5 s elapsed gives 0.75. It goes negative once
		// time overruns, and a zero total gives NaN or infinity rather than an exception.
		float progress = (m_TotalTime - m_TimeElapsed)/m_TotalTime;
		EventController.submitEvent(new PowerProgressChangedEvent(type, progress, 0));
	}

	public override bool Finish() {
		return base.Finish();
	}
	
	/// <summary>
	/// Jumping elapsed to the total makes the next update treat the power as finished.
	/// </summary>
	protected override void ForceFinish() {
		m_TimeElapsed = m_TotalTime;
	}

	protected override AwaitingNextPowerPhaseEvent onActivateInternal() {
		base.onActivateInternal();
		m_TimeElapsed = 0;

		m_TotalTime = finalAmount;
		
		return null;
	}
}

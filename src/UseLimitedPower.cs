/// <summary>
/// A power that finishes after a set number of uses, parsed from amount (and left at 1 if amount is
/// not an integer). It can be cancelled only before the first use.
/// </summary>
public class UseLimitedPower : PowerBase {

	public int m_UsedCount = 0;
	public int m_TotalUses = 1;

	public UseLimitedPower(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades) 
		: base(type, assignedGemType, initial, incremental, amount, parameter, upgrades) {

		int fromValue;
		if (int.TryParse(amount, out fromValue)) {
			m_TotalUses = fromValue;
		}
	}

	public override bool canBeCancelled {
		get {
			return (m_UsedCount == 0);
		}
	}

	protected override void onUse() {
		m_UsedCount++;
	}

	public override bool IsFinished() {
		if (base.IsFinished ()) {
			return true;
		}
		return m_UsedCount >= m_TotalUses;
	}

	public override bool Finish() {
		return base.Finish();
	}
	
	/// <summary>
	/// Only powers allowing at most one use are marked failed and used up here; multi-use powers
	/// are left as they are.
	/// </summary>
	protected override void ForceFinish() {
		if (m_TotalUses <= 1) {
			Failed = true;
			m_UsedCount = m_TotalUses;
		}
	}
}

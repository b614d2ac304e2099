/// <summary>
/// A use-limited power that allows exactly one use, overriding any count parsed from amount.
/// </summary>
public class SingleUseLimitedPower : UseLimitedPower {

	public SingleUseLimitedPower(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades) 
		: base(type, assignedGemType, initial, incremental, amount, parameter, upgrades) {

		m_TotalUses = 1;
	}
	
}

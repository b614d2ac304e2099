/// <summary>
/// A use-limited power whose handleInput just forces a finish through UseLimitedPower's
/// ForceFinish.
/// </summary>
public class PowerBomb : UseLimitedPower {
	
	public PowerBomb(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades) 
		: base(type, assignedGemType, initial, incremental, amount, parameter, upgrades) { }
	
	public void handleInput() { 
		ForceFinish();
	}
	
}

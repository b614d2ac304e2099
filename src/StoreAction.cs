using System;

/// <summary>
/// What buying a store item does, and what selling it takes back. Only the parameters of the
/// chosen kind are read.
/// </summary>
[Serializable]
public class StoreAction {

	/// <summary>
	/// Nothing is 0, so an unset action does nothing. Items of that kind are only read through
	/// isBought (e.g. the Cascadia bonuses in GameController).
	/// </summary>
	public enum StoreActionType {
		Nothing,
		/// <summary>
		/// Unlocks powerTypeParam in the PowerManager.
		/// </summary>
		UnlockPower,
		/// <summary>
		/// Activates upgradeIdParam for upgradableParam in the UpgradeSystem.
		/// </summary>
		ActivateUpgrade,
		/// <summary>
		/// Unlocks every gem in gemTypeParams, so one item can cover all match-4 colours.
		/// </summary>
		UnlockSpecialGem
	}

	public StoreActionType storeAction;

	/// <summary>
	/// The power to unlock. The store preview and the tutorial offer read it for every item, so
	/// upgrades of a power name that power too.
	/// </summary>
	public PowerType powerTypeParam;

	/// <summary>
	/// Must be the group the game reads upgrades for: PowerRotate for all rotate sizes and
	/// MatchLTX for the L, T and X gems (see UpgradablesExtensions).
	/// </summary>
	public Upgradables upgradableParam;

	/// <summary>
	/// An id known to UpgradeSystem, e.g. "r.u3"; an unknown one makes getUpgradesFor throw.
	/// </summary>
	public string upgradeIdParam;

	public GemType[] gemTypeParams;

	public void execute() {
		switch (storeAction) {
			case StoreActionType.UnlockPower:
				PowerManager.unlockPower(powerTypeParam.ToString());
				PowerManager.save();
				break;

			case StoreActionType.ActivateUpgrade:
				UpgradeSystem.activateUpgrade(upgradableParam, upgradeIdParam);
				break;

			case StoreActionType.UnlockSpecialGem:
				if (gemTypeParams != null) {
					foreach (GemType gemType in gemTypeParams) {
						SpecialGemUnlockingSystem.unlock(gemType);
					}
				}
				break;
		}
	}

	public void undoExecute() {
		switch (storeAction) {
			case StoreActionType.UnlockPower:
				PowerManager.lockPower(powerTypeParam.ToString());
				PowerManager.save();
				break;

			case StoreActionType.ActivateUpgrade:
				UpgradeSystem.deactivateUpgrade(upgradableParam, upgradeIdParam);
				break;

			case StoreActionType.UnlockSpecialGem:
				if (gemTypeParams != null) {
					foreach (GemType gemType in gemTypeParams) {
						SpecialGemUnlockingSystem.lockSpecialGem(gemType);
					}
				}
				break;
		}
	}
}

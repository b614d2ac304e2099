/*
 * Six upgrade kinds; PowerMeterUpgrade is value 0, the default when unset.
 */
using UnityEngine;

public enum UpgradeTypes {
	PowerMeterUpgrade,
	PowerAmountUpgrade,
	LockBreakerUpgrade,
	GemBombUpgrade1,
	HammerStorageUpgrade,
	SteamHammerUpgrade
}

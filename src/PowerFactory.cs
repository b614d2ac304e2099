/*
 * Turns a generic Power description into the concrete PowerBase subclass for its type, passing on
 * the upgrades UpgradeSystem returns for that type.
 */
using System;


public class PowerFactory {

	public PowerFactory () {
	}

	public static PowerBase instantiateConcretePower(Power power) {
		Upgrade[] upgrades = UpgradeSystem.getUpgradesFor(power.type.from());

		// All three rotate sizes share PowerRotate. Types without a case here, such as Bomb or
		// UNKNOWN, throw.
		switch (power.type) {
			case PowerType.Frenzy:
				return new PowerFrenzy(power, upgrades);
			case PowerType.Hammer:
				return new PowerHammer(power, upgrades);
			case PowerType.Rotate2:
			case PowerType.Rotate3:
			case PowerType.Rotate4:
				return new PowerRotate(power, upgrades);
			// Slide powers are built field by field, with a flag that is true for rows and false
			// for columns.
			case PowerType.SlideColumn:
				return new PowerSlide(false, PowerType.SlideColumn, power.assignedGemType, power.initialGemsNeeded, power.incrementalGemsValue, power.amount, power.parameter, upgrades);
			case PowerType.SlidePuzzle:
				return new PowerSlidePuzzle (power, upgrades);
			case PowerType.SlideRow:
				return new PowerSlide(true, PowerType.SlideRow, power.assignedGemType, power.initialGemsNeeded, power.incrementalGemsValue, power.amount, power.parameter, upgrades);
			default:
				throw new System.ApplicationException("[PowerManager] cannot create a concrete power out of '" + power.type + "'. Missing in switch-case?");
		}
	}
}

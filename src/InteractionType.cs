/*
 * Serializable interaction kinds numbered by position; None is last, so the default value 0 is
 * WaitForTap, and inserting members shifts stored numbers.
 */
using System;

[Serializable]
public enum InteractionType {
	WaitForTap,
	SwapGem,
	PowerRotate2,
	PowerRotate3,
	PowerRotate4,
	PowerSlideColumn,
	PowerSlideRow,
	PowerSwitch,
	PowerFrenzy,
	UseHammer,
	PowerActivation,
	PowerSlideColumnPhase1,
	PowerRotate2Phase1,
	PowerRotate3Phase1,
	PowerRotate4Phase1,
	WaitForStoreItemSelected,
	WaitForBuy,
	WaitForSell,
	WaitForNextButtonPress,
	WaitForButtonPress,
	None

}

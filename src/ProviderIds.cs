/*
 * Holds achievement identifier strings as compile-time constants, each the prefix "achievement."
 * followed by a lowercase form of its name; const values are copied into calling code when it is
 * compiled, so changing one requires rebuilding every assembly that uses it.
 */
using UnityEngine;

public static class ProviderIds{

	public const string TripleMatch = "achievement.triplematch";
	public const string LockBreaker = "achievement.lockbreaker";
	public const string MowTheLawn = "achievement.mowthelawn";
	/// <summary>
	/// For a44s and a55s the string drops the leading letter of the field name.
	/// </summary>
	public const string a44s = "achievement.44s"; 
	public const string a55s = "achievement.55s";
	public const string FrenziedMatch = "achievement.frenziedmatch";
	public const string GrenadaPro = "achievement.grenadapro";
	public const string AlphabetMatching = "achievement.alphabetmatching";
	public const string ILoveThatColor = "achievement.ilovethatcolor";
	public const string SpeedMatching = "achievement.speedmatching";
	public const string ExpertLockbreaker = "achievement.expertlockbreaker";
	public const string VenetianSpeedster = "achievement.venetianspeedster";
	public const string RGBEverywhere = "achievement.rgbeverywhere";
	public const string Wizard = "achievement.wizard";
	public const string FastStart = "achievement.faststart";
	public const string LockBomb = "achievement.lockbomb";
	public const string FocusedFrenzy = "achievement.focusedfrenzy";
	public const string CascadingMatches = "achievement.cascadingmatches";
	public const string RotationalExpert = "achievement.rotationalexpert";
	public const string LegendaryLockbreaker = "achievement.legendarylockbreaker";
}

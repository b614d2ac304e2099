/*
 * Holds one static instance of each game achievement; creating each one runs the Achievement
 * constructor, which by default registers it with AchievementSystem, so the first use of this
 * class fills the registry.
 */
using LostGemsAchievements;

public static class Achievements
{
	//This is a workaround to implement eager initialization thread-safe.
	public static readonly Achievement _dummy = null;
	/// <summary>
	/// Static initializers run once, in textual order, when the class is first used, which
	/// AchievementSystem.loadCodeStaticAchievements forces by reading _dummy; every registered id
	/// must be distinct, because registering goes through Dictionary.Add, which throws on a
	/// repeated key.
	/// </summary>
	public static readonly Achievement TripleMatch = new TripleMatch();
	public static readonly Achievement LockBreaker = new LockBreaker();
	public static readonly Achievement MowTheLawn = new MowTheLawn();
	public static readonly Achievement a44s = new a44s();
	public static readonly Achievement a55s = new a55s();
	public static readonly Achievement FrenziedMatch = new FrenziedMatch();
	public static readonly Achievement GrenadaPro = new GrenadaPro();
	public static readonly Achievement AlphabetMatching = new AlphabetMatching();
	public static readonly Achievement ILoveThatColor = new ILoveThatColor();
	public static readonly Achievement SpeedMatching = new SpeedMatching();
	public static readonly Achievement ExpertLockbreaker = new ExpertLockbreaker();
	public static readonly Achievement VenetianSpeedster = new VenetianSpeedster();
	public static readonly Achievement RGBEverywhere = new RGBEverywhere();
	public static readonly Achievement Wizard = new Wizard();
	public static readonly Achievement LockBomb = new LockBomb();
	public static readonly Achievement FocusedFrenzy = new FocusedFrenzy();
	public static readonly Achievement FastStart = new FastStart();
	public static readonly Achievement CascadingMatches = new CascadingMatches();
	public static readonly Achievement RotationalExpert = new RotationalExpert();
	public static readonly Achievement LegendaryLockbreaker = new LegendaryLockbreaker();
}

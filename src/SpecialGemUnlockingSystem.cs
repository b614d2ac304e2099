/*
 * Keeps each special gem's unlock flag in PlayerPrefs, keyed by the active profile index and gem
 * type. A gem counts as locked unless the stored value is 1, and both setters save at once.
 */
using UnityEngine;

public class SpecialGemUnlockingSystem
{

	public static bool isLocked(GemType gemType)
	{
		string key="_profile"+Profiles.currentActiveProfileIndex+"_"+gemType;
		return !PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key, 0) != 1;
	}

	public static void unlock(GemType gemType)
	{
		PlayerPrefs.SetInt("_profile"+Profiles.currentActiveProfileIndex+"_"+gemType,1);
		PlayerPrefs.Save();
	}
	public static void lockSpecialGem(GemType gemType)
	{
		PlayerPrefs.SetInt("_profile"+Profiles.currentActiveProfileIndex+"_"+gemType,0);
		PlayerPrefs.Save();
	}
}

/*
 * Turns a state name into an Achievement.State, ignoring case; any unrecognised name yields
 * Revealed.
 */
using System;

public static class AchievementStateExtensions
{
	public static Achievement.State fromString(string s)
	{
		switch(s.ToLower())
		{
		case "hidden":
			return Achievement.State.Hidden;
		case "revealed":
			return Achievement.State.Revealed;
		case "unlocked":
			return Achievement.State.Unlocked;
		}

		return Achievement.State.Revealed;
	}
}

/*
 * findMatches returns an empty array for any board and match type.
 */
using UnityEngine;

public class MatchFinder
{
	public static Match[] findMatches(ReadOnlyBoard board, MatchType matchType)
	{
		return new Match[0];
	}
}

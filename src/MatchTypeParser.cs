/*
 * Turns a pattern string into a MatchType. Null or empty input gives an EmptyMatchType, and bad
 * characters or rows of unequal length throw InvalidMatchTypeException. Every valid pattern is
 * marked rotatable.
 */
using System;

public class MatchTypeParser
{

	public static MatchType parse(String matchType)
	{
		if (String.IsNullOrEmpty(matchType))
		{
			return new EmptyMatchType();
		}

		if (!isValidMatchTypeStringRegardingCharacters(matchType))
		{
			throw new InvalidMatchTypeException("The given matchType string is not valid. It may only contain 0 1 or \\n.\nMatchType:\n'" + matchType + "'");
		}

		if (!isValidMatchTypeStringRegardingRowLength(matchType))
		{
			throw new InvalidMatchTypeException("The given matchType string is not valid, because the rows are not of equal length.\nMatchType:\n'" + matchType + "'");
		}
		
		return new MatchType(matchType, true);
	}


	private static bool isValidMatchTypeStringRegardingCharacters(String matchType)
	{
		// only 0 1 \n are allowed as characters
		return matchType.Replace("0", string.Empty).Replace("1", string.Empty).Replace("\n", string.Empty).Length == 0;
	}

	private static bool isValidMatchTypeStringRegardingRowLength(String matchType)
	{
		int baseRowLength = -1;
		bool isValid = true;
		// The first line's length is the reference; e.g. "101\n01" fails because 2 differs from 3,
		// and a trailing newline fails because it leaves an empty last line.
		matchType.Split('\n').forEach(delegate (String line)
		{
			if (baseRowLength == -1) {
				baseRowLength = line.Length;
			} else if (line.Length != baseRowLength) {
				isValid = false;
			}
		});
		
		return isValid;
	}
}

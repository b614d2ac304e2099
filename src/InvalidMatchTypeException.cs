/*
 * Thrown by MatchTypeParser when a pattern string has bad characters or rows of unequal length.
 */
using System;

public class InvalidMatchTypeException : Exception
{
	public InvalidMatchTypeException(String message) : base(message)
	{
	}

}

/*
 * A match type with an empty pattern that is not rotatable.
 */
using System;

public class EmptyMatchType : MatchType
{
	public EmptyMatchType() : base(String.Empty, false)
	{
	}
	
}

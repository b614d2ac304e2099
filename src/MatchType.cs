/*
 * Stores a match pattern string and whether that pattern may be rotated.
 */
using System;

public class MatchType
{
	
	public MatchType(String pattern, bool isRotatable)
	{
		this.pattern = pattern;
		this.isRotatable = isRotatable;
	}
	
	public bool isRotatable { get; set; }
	
	public String pattern { get; private set; }
}

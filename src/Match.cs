/*
 * Holds one match: its gems, an old-style match type, the bounding rows and columns, and an extra
 * board position. The type sets the score, read from the shared static gamePlayProperties, and the
 * name string returned by getMadeType. The bounds let two matches test for overlap, and the two
 * purity checks report whether all gems share one column or one row.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Match
{
	public BoardPosition additionalInfo;

	public OLDMatchType m_Type;
	
	public List<Gem> gems = new List<Gem>();
	
	/// <summary>
	/// Static and shared by all matches; points reads it, so it has to be set before any score is
	/// asked for.
	/// </summary>
	public static GamePlayProperties gamePlayProperties { get; set; }
	
	public bool isUserMade = false;
	
	public int m_MinR, m_MaxR, m_MinC, m_MaxC;

	public Match()
	{
	}
	
	public bool getIntersection( Match other, out int r, out int c )
	{
		if( (m_MaxR < other.m_MinR) ||
		   (other.m_MaxR < m_MinR) ||
		   (m_MaxC < other.m_MinC) ||
		   (other.m_MaxC < m_MinC) )
		{
            r = -1;
            c = -1;
			return false;
		}

        // On overlap the cell returned is the top-left corner of the shared box, e.g. rows 2-4 and
        // 3-6 give row 3.
        r = Mathf.Max(m_MinR, other.m_MinR);
        c = Mathf.Max(m_MinC, other.m_MinC);
        return true;
	}

	public int points
	{
		get
		{
			switch (m_Type)
			{
				// Any unlisted type scores like a three-gem match.
				default:
				case OLDMatchType.Match3:
					return gamePlayProperties.Match3Points;
				case OLDMatchType.Match4:
					return gamePlayProperties.Match4Points;
				case OLDMatchType.Match5:
					return gamePlayProperties.Match5Points;
				case OLDMatchType.MatchL:
					return gamePlayProperties.MatchLPoints;
				case OLDMatchType.MatchT:
					return gamePlayProperties.MatchTPoints;
				case OLDMatchType.MatchX:
					return gamePlayProperties.MatchXPoints;
				case OLDMatchType.MatchKeyAndLock:
					return gamePlayProperties.MatchLockAndKeyPoints;
			}
		}
	}


	public string getMadeType()
	{
		switch( m_Type )
		{
		case OLDMatchType.Match4:		return "gemMatch4";
		case OLDMatchType.Match5:		return "gemMatch5";
		case OLDMatchType.MatchL:		return "gemMatchL";
		case OLDMatchType.MatchT:		return "gemMatchT";
		case OLDMatchType.MatchX:		return "gemMatchX";
		case OLDMatchType.MatchKeyAndLock:		return "gemMatchLockAndKey";
		}
		
		// Match3 and any unlisted type give null.
		return null;
	}


	public bool isPureVertically() 
	{
		int first = -1;
		bool isVertical = true;

		gems.forEach(
			delegate(Gem gem) 
		{
			if( first == -1)
			{
				first = gem.column;	
			} 

			if(gem.column != first)
			{
				isVertical = false;	
			} 

		});
		// An empty gem list returns true here, and also from isPureHorizontally.
		return isVertical;
	}

	public bool isPureHorizontally() 
	{
		int first = -1;
		bool isHorizontal = true;
		
		gems.forEach(delegate(Gem gem) 
		{
			
			if( first == -1)
			{
				first = gem.row;	
			} 
			
			if(gem.row != first)
			{
				isHorizontal = false;	
			} 

		});
		return isHorizontal;
	}
		
}

using System.Collections.Generic;

/**
 * indicates that certain gems were involved in a match
 **/
public class MatchEvent : Event {

	public MatchEvent(Match match) {
		this.match = match;
	}

	/// <summary>
	/// Reads from the match every time, so it reflects later changes to match.gems.
	/// </summary>
	public List<Gem> affectedGems {
		get { return match.gems;}
	}

	public Match match { get ; private set ; }
}

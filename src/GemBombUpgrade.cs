/*
 * Widens a match to the four cells diagonally next to the match's additionalInfo position by
 * adding new Gem entries to the event's affected list; the other hooks do nothing.
 */
using UnityEngine;

public class GemBombUpgrade : Upgrade {
	public GemBombUpgrade () {}
	
    public override void onInitialize ()
    {
    }

    public override void onMatch (MatchEvent e)
    {
        // Gem takes the column first, then the row. For additionalInfo column 3, row 5 the added
        // cells are (2,4), (2,6), (4,4) and (4,6).
        e.affectedGems.Add (new Gem ((e.match.additionalInfo.column-1), (e.match.additionalInfo.row-1)));
        e.affectedGems.Add (new Gem ((e.match.additionalInfo.column-1), (e.match.additionalInfo.row+1)));
        e.affectedGems.Add (new Gem ((e.match.additionalInfo.column+1), (e.match.additionalInfo.row-1)));
        e.affectedGems.Add (new Gem ((e.match.additionalInfo.column+1), (e.match.additionalInfo.row+1)));
    }

    public override void onNextPowerPhase (Board board, NextPowerPhaseEvent e) {
    }

    public override void onActionOnGem (Gem affectedGem) {
    }

    public override void onNextPowerPhase () {
    }

    public override void onPowerFinished(){
    }
}

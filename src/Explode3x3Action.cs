/*
 * Destroys gems in the 3x3 block around the target, but only in cells on an allow-list. The list
 * starts with the target and its four edge neighbours. Each upgrade then gets a match holding the
 * target and may add gems whose positions widen the list, for example to the corners. Allowed,
 * destroyable gems on unblocked tiles are collected, and upgrades get a power-phase event for each
 * allowed non-empty cell. Every collected gem is then broken by its own coroutine, the target at
 * once and the others after 0.2 seconds, and each coroutine sets the fall check after its break.
 */
using System.Collections.Generic;
using System.Collections;

public class Explode3x3Action : SpecialGemAction
{

    public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
    {

        List<Gem> affected = new List<Gem>();
        List<Gem> upgradeAllowedGem = new List<Gem>();
        // Without upgrades only this plus shape is allowed, so the four corners of the block are
        // skipped.
        upgradeAllowedGem.Add(new Gem(targetPosition.column-1 , targetPosition.row));
        upgradeAllowedGem.Add(new Gem(targetPosition.column+1 , targetPosition.row));
        upgradeAllowedGem.Add(new Gem(targetPosition.column , targetPosition.row-1));
        upgradeAllowedGem.Add(new Gem(targetPosition.column,targetPosition.row+1));
        upgradeAllowedGem.Add(new Gem(targetPosition.column, targetPosition.row));

        upgrades.forEach(
            delegate (Upgrade upgrade){
            var match = new Match();
            match.additionalInfo = new BoardPosition(targetPosition.row,targetPosition.column);
            match.gems.Add(new Gem(targetPosition.column, targetPosition.row));
            upgrade.onMatch(new MatchEvent(match));
            // Whatever gems the upgrade leaves in match.gems join the allow-list, including the
            // target entry added just above.
            upgradeAllowedGem.AddRange(match.gems);  
        }
        );
        for (int r = targetPosition.row - 1; r <= targetPosition.row + 1; ++r)
        {
            for (int c = targetPosition.column - 1; c <= targetPosition.column + 1; ++c)
            {
                // A cell not on the allow-list is skipped before the board is read, so upgrades
                // get no event for it.
                if (upgradeAllowedGem.filter(ge => ge.row == r && ge.column == c).Count <= 0)
                {
                    continue;
                }
                Gem gem = board.getGem(r, c);
                if (gem == null)
                {
                    continue;
                }
                if (!gem.assignedBoardSpace.tile.state.BlockMatch() && gem.type.canBeDestroyed())
                {
                    affected.Add(gem);
                } 
                upgrades.forEach(delegate(Upgrade upgrade) {
                    upgrade.onNextPowerPhase(board, new NextPowerPhaseEvent(string.Empty, r, c));
                });
            }
        }
        // A snapshot of all collected gems, passed with each break event as the affected set.
        var nearby = affected.ToArray();
        
        affected.forEach(delegate (Gem gem)
        {
            GemBreakCause cause = GemBreakCause.Bomb;
            if(targetPosition.row == gem.row && targetPosition.column == gem.column) {
                cause = GemBreakCause.NormalMatch;
                MainGameScreen.Instance.StartCoroutine(breakAfterDelay(0f, board, gem, gem.row, gem.column , gem.type, cause, nearby));
            } else {
                MainGameScreen.Instance.StartCoroutine(breakAfterDelay(0.2f, board, gem, gem.row, gem.column , gem.type, cause, nearby));
            }
            
        });
    }

    /// <summary>
    /// Adds the gem at one cell when its tile doesn't block matches and it can be destroyed, and
    /// notifies upgrades for any non-empty cell.
    /// </summary>
    private void add(int row, int column, List<Gem> gems, Board board, Upgrade[] upgrades)
    {
        Gem gem = board.getGem(row, column);
        if (gem == null)
        {
            return;
        }
        if (!gem.assignedBoardSpace.tile.state.BlockMatch() && gem.type.canBeDestroyed())
        {
            gems.Add(gem);
        }
        upgrades.forEach(delegate(Upgrade upgrade) {
            upgrade.onNextPowerPhase(board, new NextPowerPhaseEvent(string.Empty, row, column));
        });
    }

    private IEnumerator breakAfterDelay(float delay, Board board, Gem gem, int row, int column, GemType type , GemBreakCause breakCause, Gem[] gemArray)
    {
        if(delay > 0f) {
            yield return new UnityEngine.WaitForSeconds(delay);    
        }
        // The tile state is read when the delay ends, not when the explosion started, so a lock
        // change during the wait counts.
        var tileStateBeforeRemovingLocks = board.getTile(row, column).state;
        destroyGem(gem, row, column, board, Gem.Action.Exploding3x3, breakCause, gemArray, tileStateBeforeRemovingLocks);
        GameController.instance.checkForFallNextTick = true;
    }
}

/*
 * Scales a power by a fraction. On initialize it raises finalAmount by amount times percentage,
 * and on each match it adds a rounded share of the matched gems of the power's gem type to
 * currentGemCount. power must be set before either hook runs.
 */
using UnityEngine;

public class PowerAmountUpgrade : Upgrade {

    private float percentage;

    public PowerAmountUpgrade(float percentage) {
        this.percentage = percentage;
    }

    /// <summary>
    /// amount is a string read with float.Parse, so an amount of "4" with percentage 0.5 adds 2 to
    /// finalAmount; text that is not a number throws.
    /// </summary>
    public override void onInitialize ()
    {
        // yes, we are really changing the max-value here (for the gui!!) should be fine.
        power.finalAmount += (float.Parse(power.amount) * percentage);
    }

    public override void onMatch (MatchEvent e)
    {
        // Gems count when their types are equal after typeIgnorePower. Mathf.Round rounds halves
        // to even: 3 gems at 0.5 give 1.5 and add 2, while 5 gems give 2.5 and also add 2.
        int matchedGems = e.affectedGems.filter((gem) => 
                GemTypeExtensions.typeIgnorePower(gem.type) == GemTypeExtensions.typeIgnorePower(power.assignedGemType)).Count;

        power.currentGemCount += (int)Mathf.Round(matchedGems * percentage);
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

/*
 * Fills a power's meter faster. On each match it counts affected gems whose type, ignoring the
 * power part, equals the power's assigned gem type, and adds that count times percentage, rounded,
 * to currentGemCount.
 */
using UnityEngine;

public class PowerMeterUpgrade : Upgrade {
    private float percentage;

    public PowerMeterUpgrade(float percentage) {
        this.percentage = percentage;
    }

    public override void onInitialize ()
    {
    }

    public override void onMatch (MatchEvent e)
    {
        int matchedGems = e.affectedGems.filter((gem) => 
                GemTypeExtensions.typeIgnorePower(gem.type) == GemTypeExtensions.typeIgnorePower(power.assignedGemType)).Count;

        // With 0.33, one gem gives 0.33 and adds 0, two or three gems (0.66, 0.99) add 1, and four
        // gems (1.32) also add 1.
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

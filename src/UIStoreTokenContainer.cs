using UnityEngine;
using UnityEngine.UI;

public class UIStoreTokenContainer : MonoBehaviour {

	public Sprite cutter3;
	public Sprite cutter4;
	public Sprite cutter5;
	public Sprite cutter6;
	
	public Sprite fullyBoughtSprite;
	
	public Sprite lockSprite;
	public Image cutterSprite;
	public Text costText;
	
	public Text infoTextOnRibbon;
	
	public Image costsLocked;
	public Image liquid;
	
	private int currentAmountOfTiers;
	private float currentLiquidValue = 0.155f;
	
	// each cutter has different starting values (at different indicies), those correspond to the tiers.
	// we have to keep track of evause if we split the array, we have to trigger other sprite changes in a strange way.
	private float[] cutterValues = new float[] {0.155f, 0.155f, 0.373f, 0.619f, 0.155f, 0.31f, 0.5f, 0.69f, 0.155f, 0.28f, 0.42f, 0.571f, 0.719f, 0.155f, 0.25f, 0.37f, 0.5f, 0.627f, 0.747f, 0.85f};
	private int[] cutterValuesStartIndices = new int[] {0, 0, 0, 1, 4, 8, 13}; // we dont have to begin the array with a meaningful value, since we never go below 3 tiers.
	
	public void setAmountOfTiers(int amountOfTiers) {
		// only three to six tiers available
		if(amountOfTiers < 3 || amountOfTiers > 6) {
			throw new System.ApplicationException("Supported amount of tiers: 3-6");
		}
		
		// sets the correspondending cutter sprite
		if(amountOfTiers == 3) {
			cutterSprite.sprite = cutter3;
		}
		else if(amountOfTiers == 4) {
			cutterSprite.sprite = cutter4;
		}
		else if(amountOfTiers == 5) {
			cutterSprite.sprite = cutter5;
		}
		else if(amountOfTiers == 6) {
			cutterSprite.sprite = cutter6;
		}
		
		currentAmountOfTiers = amountOfTiers;
	}
	
	public void setNextIsLocked(bool isLocked) {
		costsLocked.gameObject.SetActive(isLocked);
	}
	
	public void setNoNextItem(bool noNextItem) {
		costsLocked.sprite = noNextItem ? fullyBoughtSprite : lockSprite;
		
		infoTextOnRibbon.text = noNextItem ? Localization.localize("game.store.fullybought2") : Localization.localize("game.store.nextlevelcost");
	}
	
	public void setNextItemCosts(int price) {
		// A negative price leaves the cost text blank.
		costText.text = (price < 0) ? string.Empty : price.ToString();
	}
		
	public void animateToTier(int tier) {
		// Until setAmountOfTiers runs, the count is 0 and only tier 0 passes.
		if(tier < 0 || tier > currentAmountOfTiers) {
			throw new System.ApplicationException("we only have " + currentAmountOfTiers + " tiers, but you want to fill it up to: "+ tier );
		}
		
		float nextLiquidValue = getNextLiquidValue(tier, currentAmountOfTiers);

		// Cancel first so an interrupted fill restarts from the level it reached. The update
		// callback keeps that level in currentLiquidValue.
		LeanTween.cancel(liquid.gameObject);
		LeanTween.value (liquid.gameObject, currentLiquidValue, nextLiquidValue, 0.5f).setEase (LeanTweenType.easeInOutCubic).setOnUpdate (delegate(float f) {
			currentLiquidValue = f;
			liquid.fillAmount = f;
		});
	}
	
	private float getNextLiquidValue(int nextTier, int amountTotalTiers) {
		if(nextTier == 0) {
			return cutterValues[0];
		}
		// A full bar is always the last entry, 0.85, whatever the tier count.
		if(nextTier == amountTotalTiers) {
			return cutterValues[cutterValues.Length - 1];
		}
		
		// Each tier count has its own start index, and the tier adds to it. With 4 tiers the start
		// is 4, so tier 2 reads index 6, which is 0.5. Tier 0 and a full bar never reach this
		// lookup.
		int start = cutterValuesStartIndices[amountTotalTiers];
		return cutterValues[start + nextTier];
	}
}

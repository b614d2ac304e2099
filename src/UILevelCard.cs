/*
 * Fills a level-selection card from a LevelInfo: the locked frame, the 1-based number, the time,
 * the stars and a background sprite picked by stars. texManager must be set, through setTexManager
 * or the inspector, before setLevelInformation runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelCard : MonoBehaviour {
	
	public Image card;
	public UILevelNumber levelNumber;
	public UIStars levelStars;
	public Text timeText;
	
	public LevelSelectionScreenTextures texManager;
	
	public void setTexManager(LevelSelectionScreenTextures texManager) {
		this.texManager = texManager;
	}

	public void setLevelInformation(LevelInfo level) {
		gameObject.FindChildByName("Locked_Frame").SetActive(level.isLocked);
		levelNumber.setNumber(level.levelNumber + 1);
	
		timeText.text = level.isLocked ? string.Empty : formatTime(level.timeNeeded);
		
		// A locked level counts as zero stars, which also gives it the bronze background.
		int numStars = level.isLocked ? 0 : level.numStars;
		levelStars.setStars(numStars);

		// 0 or 1 stars give bronze, 2 give silver, and 3 give gold.
		LSSTextures cardBG = LSSTextures.CardBronze;
		if (numStars == 2) {
			cardBG = LSSTextures.CardSilver;
		}
		if (numStars == 3) {
			cardBG = LSSTextures.CardGold;
		}
		
		Texture2D tex = this.texManager.get(cardBG);
		// A new sprite covering the whole texture, with a centred pivot, is created on every call.
		this.card.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
	}
	
	private string formatTime(float time) {
		// Only a time of exactly zero counts as unplayed; otherwise 75 seconds, for example, shows
		// as "TIME: 1:15".
		if (time == 0) {
			return "Play it!";
		}
		
		int seconds = (int) (time % 60);
		int miutes = (int) (time / 60);;
		
		return string.Format("TIME: {0}:{1:00}", miutes, seconds);
	}
}

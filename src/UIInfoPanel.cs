/*
 * Fills a level info panel in one of three modes chosen by the flags: a normal panel, a
 * never-played panel, or a post-game summary. setupInfo must be called first, because it stores
 * the two LevelInfo records that every show method reads. Each mode builds the level heading and
 * the game-mode description from localized templates, taking the placeholder values from the Level
 * it loads, and sets the star icons through setupStars. getInfoData and formatTime build the two
 * stat lines. The summary mode also decides whether to play a personal-best animation, then delays
 * a store-unlock animation when new items exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInfoPanel : MonoBehaviour {
	/// <summary>
	/// Checked before isNeverPlayedPanel, so it wins if both are set; with both false, the summary
	/// panel is shown.
	/// </summary>
	public bool isNormalPanel;
	public bool isNeverPlayedPanel;
	
	// normal panel
	public Text levelTextTopLeft;
	public GameObject stars;
	public Text gameModeDescriptionText;
	
	// winning panel
	public Text firstInfoLine;
	public Text secondInfoLine;
	
	public Text firstLineDescription;
	public Text secondLineDescription;
	
	public TextMesh amountCardsEarned;
	public TextMesh amountTotalGems;
	
	public Text bestInfo;
	public Text hintOfTheDay;
	
	public UIFadeInOutUpgoingText personalBestInfo;
	public UIFloatingStoreExclamationMark newItemUnlockedFloatingExclamationMark;
	
	/// <summary>
	/// The level record passed as the first argument of setupInfo; every mode reads its location,
	/// level number and game mode.
	/// </summary>
	private LevelInfo previousLevelInfo;
	/// <summary>
	/// The result record passed as the second argument of setupInfo; only the summary mode reads
	/// it.
	/// </summary>
	private LevelInfo levelWinInfo;
	
	void Update () {
		doTextWorkaround();
	}

	private void doTextWorkaround() {
		// Runs only on frames divisible by 10, which is six times a second at 60 fps, and does
		// nothing when no description text is assigned.
		if (Time.frameCount % 10 != 0 || gameModeDescriptionText == null) {
			return;
		}

		// Assumes the description's parent has a Canvas; otherwise GetComponent returns null and
		// the next line throws.
		GameObject parentObj = gameModeDescriptionText.transform.parent.gameObject;
		parentObj.GetComponent<Canvas>().enabled = false;
		parentObj.GetComponent<Canvas>().enabled = true;
	}
	
	public void setupInfo(LevelInfo levelInfo, LevelInfo levelWinInfo) {
		this.previousLevelInfo = levelInfo;
		this.levelWinInfo = levelWinInfo;
		
		if (isNormalPanel) {
			showNormalPanelInfos();
		}
		else if (isNeverPlayedPanel) {
			showNeverPlayedPanel();
		}
		else {
			showGameSummaryInfos();
		}
	}
	
	private void showNormalPanelInfos() {
		// levelNumber is zero-based, so index 0 shows as level " 1", with the leading space added
		// here.
		levelTextTopLeft.text = Localization.localize("game.ui.infopanel.level").Replace("{{x}}", " " + (previousLevelInfo.levelNumber + 1)); 
		
		// gameModeDescriptionText
		LevelInfo levelInfo = LevelManager.getLevelInfo(previousLevelInfo.location, previousLevelInfo.levelNumber);
		Level curLevel = LevelManager.loadLevel(levelInfo);
		
		// The key uses the lowercased enum name, so MoveLimited reads
		// "gamemodes.movelimited.description".
		string gameModeDesc = Localization.localize("gamemodes." + previousLevelInfo.gameMode.ToString().ToLower() + ".description");
		// star1 of the loaded level fills the minimum-matches placeholder.
		gameModeDesc = gameModeDesc.Replace("{{minimumAmountMatchesNeeded}}", curLevel.star1 + string.Empty);
		gameModeDesc = gameModeDesc.Replace("{{timelimit}}", curLevel.maximumTimeToFinish + string.Empty);
		gameModeDescriptionText.text = gameModeDesc;
		
		string[] infos = getInfoData(previousLevelInfo, curLevel);
		bestInfo.text = infos[0] + "\n"  + infos[1];
		
		// Spaces are stripped from the location, so location "Deep Sea" with index 2 gives
		// "game.ui.infopanel.deepsea.3".
		string hintText = "game.ui.infopanel." + previousLevelInfo.location.Replace(" ", string.Empty).ToLower() + "." + (previousLevelInfo.levelNumber + 1);
		hintText = Localization.localize(hintText);
		hintOfTheDay.text = hintText;
		// In this mode the hint text is filled but its object is hidden.
		hintOfTheDay.gameObject.SetActive(false);
		
		// The level counts as played when it has any recorded time or any star.
		setupStars(previousLevelInfo.numStars, previousLevelInfo.timeNeeded > 0 || previousLevelInfo.numStars > 0);
	}
	
	private void showNeverPlayedPanel() {
		levelTextTopLeft.text = Localization.localize("game.ui.infopanel.level").Replace("{{x}}", " " + (previousLevelInfo.levelNumber + 1));
		
		// gameModeDescriptionText
		LevelInfo levelInfo = LevelManager.getLevelInfo(previousLevelInfo.location, previousLevelInfo.levelNumber);
		Level curLevel = LevelManager.loadLevel(levelInfo);
		
		string gameModeDesc = Localization.localize("gamemodes." + previousLevelInfo.gameMode.ToString().ToLower() + ".description");
		gameModeDesc = gameModeDesc.Replace("{{minimumAmountMatchesNeeded}}", curLevel.star1 + string.Empty);
		gameModeDesc = gameModeDesc.Replace("{{timelimit}}", curLevel.maximumTimeToFinish + string.Empty);
		gameModeDescriptionText.text = gameModeDesc;
		
		bool rotateIsBought = GameController.store.getStoreItem("@game.store.rotate.name@").isBought;
		// True only for a level with no score, time or stars whose displayed number is 4, that is,
		// index 3.
		bool isLevelFour = previousLevelInfo.bestScore <= 0 && previousLevelInfo.timeNeeded <= 0 && previousLevelInfo.numStars <= 0;
		if (previousLevelInfo.levelNumber + 1 != 4) {
			isLevelFour = false;
		}

		GameObject lockedPlayButton = gameObject.FindChildByName("LockedPlayButton");
		// The two buttons are exclusive: the locked one shows only when the rotate item is
		// unbought and isLevelFour holds, and the play button shows in every other case.
		lockedPlayButton.SetActive(!rotateIsBought && isLevelFour);
		
		GameObject playButton = gameObject.FindChildByName("PlayButton");
		playButton.SetActive(rotateIsBought || !isLevelFour);
	
		string hintText = "game.ui.infopanel." + previousLevelInfo.location.Replace(" ", string.Empty).ToLower() + "." + (previousLevelInfo.levelNumber + 1);
		hintText = Localization.localize(hintText);
		// The level-4 warning replaces the level hint whenever the locked button is shown.
		if (!rotateIsBought && isLevelFour) {
			hintText = Localization.localize("game.ui.infopanel.level4warning");
		}
		hintOfTheDay.text = hintText;
	}
	
	private void showGameSummaryInfos() {
		bool setPersonalBestAnimation = false;
		
		LevelInfo levelInfo = LevelManager.getLevelInfo(previousLevelInfo.location, previousLevelInfo.levelNumber);
		Level curLevel = LevelManager.loadLevel(levelInfo);
		// This local shadows the field: it is the stored record reloaded by location and number.
		// The first info line shows the passed-in result, and bestInfo and the stars show this
		// stored record.
		LevelInfo levelWinInfo = LevelManager.getLevelInfo(this.levelWinInfo.location, this.levelWinInfo.levelNumber);
		string[] firstInfoStrings = getInfoData(this.levelWinInfo, curLevel);
		string[] secondInfoStrings = getInfoData(levelWinInfo, curLevel);

		firstInfoLine.text = firstInfoStrings[0] + "\n" + firstInfoStrings[1];
		bestInfo.text = secondInfoStrings[0] + "\n" + secondInfoStrings[1];

		
		switch(previousLevelInfo.gameMode) {
		case GameModes.MoveLimited:
		case GameModes.TimeLimited:
			// The personal-best animation plays when the star count differs, or the result has
			// fewer moves, less time or a higher score than the previous record. Only these two
			// modes compare moves.
			setPersonalBestAnimation = (previousLevelInfo.numStars != this.levelWinInfo.numStars || 
			                            previousLevelInfo.numMoves > this.levelWinInfo.numMoves || 
			                            previousLevelInfo.timeNeeded > this.levelWinInfo.timeNeeded ||
			                            previousLevelInfo.bestScore < this.levelWinInfo.bestScore);
			break;
			
		case GameModes.LockAndKey:
		case GameModes.OffBottom:
		case GameModes.MatchPuzzler:
		case GameModes.FrozenTiles:
		case GameModes.Tutorial:
		case GameModes.Normal:
		default:
			setPersonalBestAnimation = (previousLevelInfo.numStars != this.levelWinInfo.numStars || 
			                            previousLevelInfo.timeNeeded > this.levelWinInfo.timeNeeded ||
			                            previousLevelInfo.bestScore < this.levelWinInfo.bestScore);
			break;
		}
		// game stats
		levelTextTopLeft.text = Localization.localize("game.ui.infopanel.level").Replace("{{x}}", " " + (this.levelWinInfo.levelNumber + 1));
		
		string gameModeDesc = Localization.localize("gamemodes." + previousLevelInfo.gameMode.ToString().ToLower() + ".description");
		gameModeDesc = gameModeDesc.Replace("{{minimumAmountMatchesNeeded}}", curLevel.star1 + string.Empty);
		gameModeDesc = gameModeDesc.Replace("{{timelimit}}", curLevel.maximumTimeToFinish + string.Empty);
		gameModeDescriptionText.text = gameModeDesc;
		
		setupStars(levelWinInfo.numStars, levelWinInfo.timeNeeded > 0 || levelWinInfo.numStars > 0);
		
		if (setPersonalBestAnimation) {
			personalBestInfo.invoke(null);
		}
		
		// new Store item unlocked
		if (UIStore.newUnlockedItems != null && UIStore.newUnlockedItems.Count > 0) {
			// The delay is 1.4 s when the personal-best animation was started and 0.1 s otherwise.
			float delay = setPersonalBestAnimation ? 1.4f : 0.1f;
			// The inspector value of this field is replaced by a lookup by object name each time
			// this runs.
			newItemUnlockedFloatingExclamationMark = GameObject.Find("NewStoreItemUnlockedText").GetComponent<UIFloatingStoreExclamationMark>();
			// The tween from 0 to 1 only serves as a timer of delay seconds, and its completion
			// starts the animation at the personal-best text's position.
			LeanTween.value(newItemUnlockedFloatingExclamationMark.gameObject, 0f, 1f, delay).setOnComplete(() =>
			{
				newItemUnlockedFloatingExclamationMark.startAnimation(personalBestInfo.transform.position);
			});
		}
	}
	
	private void setupStars(int numStars, bool alreadyPlayed) {
		stars.FindChildByName("GreyedOutStars").SetActive(!alreadyPlayed);
		// For numStars 2 on a played level, Star1 and Star2 show, and StarEmpty3 shows in place of
		// the third star.
		for (int i = 1; i < 4; i++) {
			stars.FindChildByName("Star" + i).SetActive(i <= numStars);
			stars.FindChildByName("StarEmpty" + i).SetActive(i > numStars && alreadyPlayed);
		}
	}
	
	private string formatTime(float time) {
		if (time <= 0) {
			// Zero or negative times show a placeholder instead of a clock value.
			return "-:--";
		}
		int seconds = (int) (time % 60);
		int miutes = (int) (time / 60);;
		
		// For example, 125.7 seconds gives minutes 2 and seconds 5, shown as "2:05".
		return string.Format("{0}:{1:00}", miutes, seconds); 
	}
	
	/// <summary>
	/// Returns two stat lines for the given mode. For any mode not listed, both entries stay null,
	/// so callers show only the line break.
	/// </summary>
	private string[] getInfoData(LevelInfo lvl, Level lvl2) {
		string[] res = new string[2];
		
		switch(lvl.gameMode) {
			case GameModes.LockAndKey:
			case GameModes.Normal: 
				res[0] = Localization.localize("game.ui.infopanel.score") + ": " + lvl.bestScore;
				res[1] = Localization.localize("game.ui.infopanel.time") + ": " + formatTime(lvl.timeNeeded);
				break;
			case GameModes.TimeLimited:
				// Shows the matches made against the level's star1 target, for example "12/20".
				res[0] = Localization.localize("game.ui.infopanel.matches") + ": " + lvl.numMatches + "/" + lvl2.star1;
				res[1] = Localization.localize("game.ui.infopanel.score") + ": " + lvl.bestScore;
				break;
			case GameModes.MoveLimited:
				res[0] = Localization.localize("game.ui.infopanel.moves") + ": " + lvl.numMoves;
				res[1] = Localization.localize("game.ui.infopanel.score") + ": " + lvl.bestScore;
				break;
		}
		
		return res;
	}
}

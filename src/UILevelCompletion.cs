/*
 * Runs the end-of-level reward sequence. showLevelCompletion builds one card per unlocked
 * achievement and, unless the level's card is already unlocked, one artifact card for the level.
 * It then deals the cards one per tap, or one per timer tick, from a start point onto their
 * laid-out positions. The card buffer, the gem counts kept parallel to it and currentIndex are the
 * shared state, and only showNextCard advances them. Each landing chains timed LeanTween callbacks
 * that play animations and then fly lost-gem tokens into the wallet counter. After the last card,
 * one tap shows the continue prompt and the next tap loads the level selection screen through the
 * InkSplash object.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

using CardMapping = UICardCollection.CardMapping;
using ArtifactMapping = ArtifactMappings.ArtifactMapping;
using AchievementMapping = ArtifactMappings.AchievementMapping;
using ArtifactPiece = ArtifactMappings.ArtifactPiece;

using Object = UnityEngine.Object;

public class UILevelCompletion : MonoBehaviour
{
    public ArtifactMappings artifactMappings;

    /// <summary>
    /// Searched by getTemplate with a case-insensitive locationName match, both for level locations
    /// and for the keys achievements.gold and achievements.silver.
    /// </summary>
    public CardMapping[] cardTemplates;
    public GameObject lightRaysBehindCards;
    public float timeDelay = 3.5f;
	public Transform startPositionForCards;
	public SpriteRenderer boardAlpha;

	public GameObject lostGemTemplate;
	public GameObject lostGemInWallet;
    public GameObject tapToContinue;
    

    private Vector3 originalLightRayLocalScale;
    private GameObject[] cardBuffer;
    /// <summary>
    /// Gem reward for each card, at the same index as cardBuffer; a zero means that card flies no
    /// tokens.
    /// </summary>
    private int[] rewardedTokenCount;
    /// <summary>
    /// Index of the next card to deal; the card just below it is the previous card that gets
    /// dimmed.
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// Tilt of the last dealt card, so that the next card can lean the opposite way.
    /// </summary>
    private float lastAngle = 0f;
    private Achievement[] unlockedAchievements = new Achievement[0];
    private ArtifactMapping artifact = null;
    private GameObject[] artifactPieces = null;
    private int pieceToUnlock = 0;
    private LevelInfo currentLevelInfo = null;
    private bool wasStarted = false;
    /// <summary>
    /// Makes the first tap after the last card only show the continue prompt instead of leaving the
    /// screen.
    /// </summary>
    private bool firstTimeEndCard = true;

    private bool noNextCard
    {
        get;
        set;
    }

    void Start()
    {
        originalLightRayLocalScale = lightRaysBehindCards.transform.localScale;
        lightRaysBehindCards.SetActive(false);
        // While this is true, a tap takes the end-of-sequence path and never reads cardBuffer,
        // which stays null until showLevelCompletion runs.
        noNextCard = true;
    }

    /// <summary>
    /// Returns true only when a card was dealt, and that result is what keeps timeSimulatedClick
    /// rescheduling itself.
    /// </summary>
    public bool onTap(Vector2 pos)
    {
        if(noNextCard)
        {
            if(firstTimeEndCard)
            {
                if(tapToContinue != null)
                {
                    tapToContinue.SetActive(true);
                }
                firstTimeEndCard = false;
                return false;
            }
            goToMapScreen();
            return false;
        }
        else
        {
            showNextCard();
            return true;
        }
    }

    /// <summary>
    /// If there is no InkSplash object with an InkSplashEffect, this only hides the prompt.
    /// </summary>
    void goToMapScreen()
    {
        if(tapToContinue != null)
        {
            tapToContinue.SetActive(false);
        }
        var inkSplashObject = GameObject.Find("InkSplash");
        if(inkSplashObject != null)
        {
            var inkSplash = inkSplashObject.GetComponent<InkSplashEffect>();
            if(inkSplash != null)
            {
                inkSplash.loadScene(LocationSelectionScreen.levelSelectionScreen);
            }
        }
    }

    public bool isRunning()
    {
        return wasStarted;
    }

    /// <summary>
    /// Greedy word wrap on single spaces. Words are appended while the line stays within
    /// lineLength; otherwise the line is flushed with a newline. The first word picks up a leading
    /// space from the join, and Substring drops it. Example with lineLength 7 and "a bb ccc": " a
    /// bb" (5 characters) fits, " a bb ccc" (9) does not, so the result " a bb\nccc" becomes "a
    /// bb\nccc". Null input yields the literal text "null".
    /// </summary>
    public static string resolveTextSize(string input, int lineLength)
    {
        if (input == null) return "null";
        var words = input.Split(" "[0]);
        string result = string.Empty;
        string temp = string.Empty;
        foreach (var word in words)
        {
            var attempt = temp + " " + word;
            if (attempt.Length > lineLength)
            {
                result = result + temp + "\n";
                temp = word;
            }
            else
            {
                temp = attempt;
            }
        }
        result = result + temp;
        return result.Substring(1, result.Length - 1);
    }

    /// <summary>
    /// A null achievements argument keeps the stored array, which is empty by default. If no cards
    /// are built, this goes straight to the map. Otherwise it fades the board, starts the rays and
    /// deals the first card at once through onTap. With isTimeControlled, later cards follow every
    /// timeDelay seconds.
    /// </summary>
    public void showLevelCompletion(Achievement[] unlockedAchievements, LevelInfo levelInfo, bool isTimeControlled)
    {
        if(unlockedAchievements != null)
        {
            this.unlockedAchievements = unlockedAchievements;
        }
        this.currentLevelInfo = levelInfo;

        prepareAllCards();

        if(cardBuffer == null || cardBuffer.Length == 0)
        {
            goToMapScreen();
            return;
        }

        fadeInBoardAlpha();

        startBackgroundLightrays();
        
        wasStarted = true;
        // Always false here, because the empty case returned above; this lets the onTap call below
        // deal card 0.
        noNextCard = (cardBuffer.Length == 0);
        onTap(Vector2.zero);
        if(isTimeControlled)
        {
            Invoke("timeSimulatedClick", timeDelay);
        }
    }

    /// <summary>
    /// Stops rescheduling once onTap reports that no card was dealt, so the timer never performs
    /// the end-of-sequence taps.
    /// </summary>
    void timeSimulatedClick()
    {
        var wasNextCard = onTap(Vector2.zero);
        if(wasNextCard)
        {
            Invoke("timeSimulatedClick", timeDelay);
        }
    }
		
	void fadeInBoardAlpha()
	{
		boardAlpha.gameObject.SetActive(true);
	    // Starts fully transparent so the one-second tween to 0.53 alpha runs visibly from zero.
	    boardAlpha.color = boardAlpha.color.withAlpha(0f);
        LeanTween.value(boardAlpha.gameObject, 0f, 0.53f, 1f).setEase (LeanTweenType.easeInOutSine).setOnUpdate (
            (float f) => {
                boardAlpha.color = boardAlpha.color.withAlpha(f);  
            }
        );  
	}

    /// <summary>
    /// Sizes the buffer as the number of achievements plus one level card, unless that card is
    /// already unlocked. Achievement cards fill indices 0 to n-1 and the level card takes the last
    /// index. Example: two achievements and a new level card give a buffer of three, with the level
    /// card at index 2. A missing mapping or template throws ApplicationException.
    /// </summary>
    private void prepareAllCards()
    {
        var skipLevelCardPreparation = currentLevelInfo.levelCardAlreadyUnlocked;
        var amountAdditionalCards = skipLevelCardPreparation ? 0 : 1;

        cardBuffer = new GameObject[unlockedAchievements.Length + amountAdditionalCards];
        rewardedTokenCount = new int[cardBuffer.Length];

        prepareAchievementCards();

        if(!skipLevelCardPreparation)
        {
            prepareLevelArtifactCard();
        }
    }

    void prepareAchievementCards()
    {
        int currentBufferIndex = 0;
        unlockedAchievements.forEach((achievement) => 
        {
            var template = getAchievementMapping(achievement.id);
            if(template == null)
            {
                throw new ApplicationException("The achievement '" + achievement.id + "' has no mapping in ArtifactMappings.asset!");
            }

            // The gold or silver template is picked by the mapping's isGold flag.
            var achievementTemplate = getTemplate("achievements." + (template.isGold ? "gold" : "silver"));
            if(achievementTemplate == null)
            {
                throw new ApplicationException("The achievement '" + achievement.id + "' has no template");
            }

            GameObject card = GameObject.Instantiate(achievementTemplate) as GameObject;
            card.transform.SetParent(achievementTemplate.transform.parent, false);
            card.name = "falldown_card_" + currentBufferIndex;

            card.FindChildByName("CardTitle").GetComponent<Text>().text = Localization.localize(achievement.name);
            // A line length of 999999 means achievement descriptions are in practice never
            // wrapped.
            card.FindChildByName("CardContentText").GetComponent<Text>().text = UILevelCompletion.resolveTextSize(Localization.localize(achievement.description),999999);
            card.FindChildByName("ArtifactGrayedOut").GetComponent<SpriteRenderer>().sprite = template.sprite;
            // Sorting orders grow by 20 per index, so each later card draws over the earlier ones.
            setSpriteOrder(card, currentBufferIndex * 20);
            cardBuffer[currentBufferIndex++] = card;
            // currentBufferIndex was already incremented, so -1 points at the card just stored.
            rewardedTokenCount[currentBufferIndex-1] = template.amountOfLostGemsRewarded;
        });
    }
    
    void prepareLevelArtifactCard()
    {
        var template = getTemplate(currentLevelInfo.location);
        if(template == null)
        {
            throw new ApplicationException("Error while preparing an artifact card, because there is no template for location '"+currentLevelInfo.location+"'");
        }

        var artifactMapping = getArtifactMapping(currentLevelInfo.location, currentLevelInfo.levelNumber);
        if(artifactMapping == null)
        {
            throw new ApplicationException("The level '"+currentLevelInfo.location+":"+(currentLevelInfo.levelNumber+1)+"' has no mapping in ArtifactMappings.asset!");
        }

        GameObject card = GameObject.Instantiate(template) as GameObject;
        card.transform.SetParent(template.transform.parent, false);
        card.name = "falldown_card_" + (cardBuffer.Length-1);

        card.FindChildByName("CardTitle").GetComponent<Text>().text = Localization.localize(artifactMapping.title);
        // The sprite of the first piece serves as the grayed-out image of the whole artifact.
        card.FindChildByName("ArtifactGrayedOut").GetComponent<SpriteRenderer>().sprite = artifactMapping.pieces[0].sprite;

        var pieceTemplate = card.FindChildByName("ArtifactPiece");
        int numUnlocked = 0;
        artifactMapping.pieces.forEach ((ArtifactPiece am, int index) => {
            // pieceUnlocksAtLevel is one-based and levelNumber is zero-based, hence the -1. Pieces
            // marked -1 and pieces that unlock on a later level are skipped. Example: at
            // levelNumber 4, a piece with value 5 is kept as this level's new piece, while a piece
            // with value 6 is skipped.
            if(am.pieceUnlocksAtLevel == -1 || am.pieceUnlocksAtLevel-1 > currentLevelInfo.levelNumber)
                return;

            var newPiece = GameObject.Instantiate(pieceTemplate) as GameObject;
            newPiece.transform.SetParent(pieceTemplate.transform.parent,false);
            newPiece.SetActive(true);
            newPiece.GetComponent<SpriteRenderer>().sprite = am.sprite;
            // if its the new piece, play animation after card is showed!
            if(am.pieceUnlocksAtLevel-1 == currentLevelInfo.levelNumber)
            {
                // Parked far off the card so the new piece is not visible when the card lands.
                newPiece.transform.localPosition = new Vector3(1000f,1000f,1000f);
            }
            numUnlocked ++;
        });

        var cardTitleText = card.FindChildByName("CardTitle").GetComponent<Text>();
        // Appends progress such as "3 / 4"; the denominator is one less than the number of entries
        // in pieces.
        cardTitleText.text = cardTitleText.text + " " + numUnlocked + " / " + (artifactMapping.pieces.Length-1);

        // Builds a localization key from the location with spaces removed and lowercased, plus the
        // one-based level number. For example, "Old Town" at levelNumber 2 gives
        // storysnippet.oldtown.3.
        var location = currentLevelInfo.location.Replace(" ",string.Empty).ToLower();
        var levelNumberStory = currentLevelInfo.levelNumber+1 ;
        string cardText = "storysnippet." + location + "." + levelNumberStory;
        cardText = Localization.localize(cardText);
        card.FindChildByName("CardContentText").GetComponent<Text>().text = resolveTextSize(cardText,25);
        // The artifact counts as completed when its last piece unlocks on this level, and only
        // then does the card pay the mapping's gem reward.
        bool isArtifactCompletedOnThisLevel = (artifactMapping.pieces[artifactMapping.pieces.Length-1].pieceUnlocksAtLevel-1 == currentLevelInfo.levelNumber);

        // Uses Length*20 rather than index*20, so this card sits a further 20 above the last
        // achievement card.
        setSpriteOrder(card, cardBuffer.Length * 20);
        cardBuffer[cardBuffer.Length-1] = card;
        rewardedTokenCount[cardBuffer.Length-1] = isArtifactCompletedOnThisLevel ? artifactMapping.amountOfLostGemsRewarded : 0;
    }

    private GameObject getTemplate(String location)
    {
        // Matches without regard to case and returns null when nothing fits; the callers turn a
        // null into an exception.
        var t = cardTemplates.first((CardMapping ct) => { return ct.locationName.ToLower() == location.ToLower(); });
        return t != null ? t.template : null;
    }

    private AchievementMapping getAchievementMapping(string id)
    {
        return artifactMappings.achievements.first((AchievementMapping am) => { return am.id == id; });
    }

    /// <summary>
    /// Among the artifacts for this location (case-insensitive), picks one that has a piece
    /// unlocking on this level. If several qualify, the last one in the list wins; if none do, the
    /// result is null.
    /// </summary>
    private ArtifactMapping getArtifactMapping(string location,int levelNum)
    {
        ArtifactMapping result = null;
        var liste = artifactMappings.artifacts.filter((ArtifactMapping am) => { return am.unlockLocation.ToLower() == location.ToLower(); });
        liste.forEach((ArtifactMapping am) => {
            am.pieces.forEach((ArtifactPiece piece) => {
                if(piece.pieceUnlocksAtLevel-1 == levelNum)
                {
                    result = am;
                }
            });
        });
        return result;
    }

    /// <summary>
    /// Text meshes and canvases get an extra 3 so their text renders above the card's own sprites
    /// at the same base order.
    /// </summary>
    void setSpriteOrder(GameObject card, int baseIndex)
    {
        card.GetComponentsInChildren<SpriteRenderer>(true).forEach((SpriteRenderer sr) =>
        { 
            sr.sortingOrder += baseIndex;
        });
        card.GetComponentsInChildren<TextMesh>(true).forEach((TextMesh tm) =>
        { 
            var r = tm.GetComponent<MeshRenderer>();
            r.sortingOrder = r.sortingOrder+baseIndex+3;
        });
        card.GetComponentsInChildren<Canvas>(true).forEach((Canvas tm) =>
        { 
            tm.sortingOrder += baseIndex+3;
        });
    }

    void startBackgroundLightrays()
    {
        var ray = lightRaysBehindCards.FindChildByName("Rays_2");
        var swap = lightRaysBehindCards.FindChildByName("Rays_3");

        lightRaysBehindCards.SetActive(true);

        // Only Rays_2 is animated: it grows from zero to a fixed scale over one second.
        ray.transform.localScale = Vector3.zero;
        LeanTween.scale(ray, new Vector3(182.43108f, 182.43108f, 38.108265f), 1f).setEase (LeanTweenType.easeInCubic);
    }

    void showNextCard()
    {
        alphaOutPreviousCard();
        // The card at the final index is the last card. Once it is dealt, noNextCard turns true
        // and taps move to the prompt and map path.
        var isLastCard = (currentIndex >= (cardBuffer.Length-1));
        throwDownCard(cardBuffer[currentIndex], isLastCard, rewardedTokenCount[currentIndex]);
        currentIndex ++;
        this.noNextCard = isLastCard;
    }

    /// <summary>
    /// Raises the previous card's Alpha overlay from 0 to 0.4 over 0.7 seconds to dim it behind the
    /// new card; it does nothing before the first card.
    /// </summary>
    void alphaOutPreviousCard()
    {
        if(noPreviousCard)
            return;
        var previousCard = cardBuffer[currentIndex-1];
        var alphaObject = previousCard.FindChildByName("Alpha");
        var alphaSpriteRenderer = alphaObject.GetComponent<SpriteRenderer>();
        LeanTween.value (previousCard, 0f, 0.4f, 0.7f).setOnUpdate(

            (float f) =>
            {
                alphaSpriteRenderer.color = alphaSpriteRenderer.color.withAlpha(f);
            });
    }

    private void throwDownCard(GameObject card, bool isLastCard, int amountOfRewaredGems)
    {
        // The card's laid-out position is saved as the landing point before the card is moved to
        // the start point.
        var transform = card.transform;
        Vector3 finishPosition = transform.position;
        Vector3 startPosition = startPositionForCards.transform.position;
        transform.position = startPosition;
        // A card with no child whose name begins with ArtifactPiece gets the ArtifactComplete
        // sound; other cards get the swoop sound.
        if(card.FindChildrenByNameStart("ArtifactPiece").Length == 0)
        {
            AudioManager.PlaySfx(AudioClips.ArtifactComplete);
        }
        else
        {
            AudioManager.PlaySfx(AudioClips.CardSwoopIn);
        }
        LeanTween.move(card, finishPosition, 0.75f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            newPieceAnimation(card, isLastCard, amountOfRewaredGems);
        });
        if(!isLastCard)
        {
            // Picks a random tilt of 5 to 10 degrees and flips it when it has the same sign as the
            // previous tilt, so tilts alternate. For example, after 7, a roll of 6 becomes -6. The
            // last card lands untilted.
            float angle = Random.value * 5f + 5f;
            if(angle*lastAngle > 0f)
            {
                angle *= -1f;
            }
            lastAngle = angle;
            LeanTween.rotateLocal(card, new Vector3(0f,0f,angle), 0.2f);
        }
        card.SetActive(true);

        if(isLastCard)
        {
            revealLastCardPiece(card);
        }
    }

    /// <summary>
    /// Runs each landing as a chain of LeanTween.value tweens used only as timers. A non-last card
    /// plays the completion animation, waits one second and pays its gems. The last card waits 0.6
    /// s, plays MockupCardB on its last ArtifactPiece child and waits 0.25 s. If it has newPieceFX,
    /// it shows that, waits 0.6 s, and when gems are owed plays the completion animation and waits
    /// one more second before paying.
    /// </summary>
    void newPieceAnimation(GameObject card, bool isLastCard, int amountOfRewardedGems)
    {
        if(!isLastCard)
        {
            card.FindChildByName("Artifact").GetComponentsInChildren<Animator>().forEach((Animator anim) =>
            {
                anim.Play("Mockup_CompleteArtifact");    
            });
            LeanTween.value (card, 0f, 1f, 1.0f).setOnComplete(() =>
                                                               {
                moveLostGemTokensToWallet(card, amountOfRewardedGems);
            });
        }
        else
        {
            LeanTween.value(card, 0f, 1f, 0.6f).setOnComplete (() =>
            {
                // play pieceFX animation
                if(card.FindChildByName("Artifact").FindChildrenByNameStart("ArtifactPiece").Length > 0)
                {
                    var piece = card.FindChildByName("Artifact").FindChildrenByNameStart("ArtifactPiece").last();
                    piece.GetComponent<Animator>().Play("MockupCardB"); 
                }

                LeanTween.value(card, 0f, 1f, 0.25f).setOnComplete (() =>
                {
                    // activate Particle System
                    if(card.FindChildByName("newPieceFX") != null)
                    {
                        card.FindChildByName("newPieceFX").SetActive(true);

                        LeanTween.value (card, 0f, 1f, 0.6f).setOnComplete(() =>
                        {
                                // A positive reward marks a completed artifact, matching how
                                // prepareLevelArtifactCard sets the reward.
                                var isArtifactCompletedOnThisLevel = amountOfRewardedGems > 0;
                            if(isArtifactCompletedOnThisLevel)
                            {
                                card.FindChildByName("Artifact").GetComponentsInChildren<Animator>().forEach((Animator anim) =>
                                                                                                             {
                                    anim.Play("Mockup_CompleteArtifact");    
                                });
                                LeanTween.value (card, 0f, 1f, 1.0f).setOnComplete(() =>
                                { moveLostGemTokensToWallet(card, amountOfRewardedGems); });
                            }
                            else
                            {
                                moveLostGemTokensToWallet(card, amountOfRewardedGems);
                            }
                        });
                    }
                    else
                    {
                        moveLostGemTokensToWallet(card, amountOfRewardedGems);
                    }
                });
            });
        }



    }

    /// <summary>
    /// The amount arrives boxed and is unboxed to int. Zero or less pays nothing; otherwise the
    /// card's Gem child is shown for 0.6 s before the tokens start flying.
    /// </summary>
    void moveLostGemTokensToWallet(GameObject card, object _amount)
	{
		int amount = (int)_amount;
		if (amount <= 0)
			return;
		
		if(card != null)
		{
            var gem = card.FindChildByName("Gem");
            gem.SetActive(true);

			LeanTween.value (card, 0f, 1f, 0.6f).setOnComplete(() =>
            {
            	moveCoinsToWallet(amount);
    		});
		}else
		{
			moveCoinsToWallet(amount);
		}
	}

	/// <summary>
	/// Recursive: each call spawns one token and, after 0.2 s, calls itself with amount-1, so three
	/// gems launch at 0, 0.2 and 0.4 s and the chain stops at zero. Each token grows for 0.3 s,
	/// flies for 0.5 s to a fixed local point, is destroyed, pulses the wallet icon and adds one to
	/// the Amount text.
	/// </summary>
	void moveCoinsToWallet(int amount)
	{
		if(amount <= 0)
			return;

		var go = Instantiate(lostGemTemplate) as GameObject;
		go.transform.SetParent(lostGemTemplate.transform.parent, false);
		go.SetActive(true);
		LeanTween.value (go, 0f, 1f, 0.2f).setOnComplete(
			() =>
			{
				moveCoinsToWallet(amount-1);
			}
		);
		LeanTween.scale (go, new Vector3 (160.5808f, 160.5808f, 160.5808f), 0.3f).setOnComplete (
			() => {
				LeanTween.moveLocal (go, new Vector3 (-1164.0f, 875.0f, -418.0f), 0.5f).setEase (LeanTweenType.easeInOutSine).setOnComplete (
					() => {
						go.Destroy();
						// Cancelling the earlier pulse with callOnComplete set runs its
						// completion, which restores the scale and counts that gem before the new
						// pulse reads startScale.
						LeanTween.cancel(lostGemInWallet, true);
						Vector3 startScale = lostGemInWallet.transform.localScale;
						LeanTween.scale (lostGemInWallet, new Vector3 (2f, 2f, 2f), 0.3f).setLoopPingPong ().setRepeat (2).setOnComplete (
							() => {
								lostGemInWallet.transform.localScale = startScale;
                                var amountGO = lostGemInWallet.transform.parent.FindChild("Amount").gameObject;
                                // The Amount text must hold a plain integer, or int.Parse throws.
                                var amountGold = int.Parse(amountGO.GetComponent<Text>().text);
                                amountGO.GetComponent<Text>().text = (amountGold+1) + "";
							}
						);
					}
				);
			}
		);
	}

    void revealLastCardPiece(GameObject card)
    {
    }
    
    /// <summary>
    /// True until the first card has been dealt.
    /// </summary>
    private bool noPreviousCard
    {
        get { return currentIndex == 0; }
    }
}

/*
 * Opens and closes a blurred carousel of artifact and achievement cards and lets the player page
 * through each artifact's story snippets. Each state change in carouselNewState blurs or unblurs
 * the camera, toggles children and input, and deletes the previous card clones. When opening, it
 * also builds one clone per artifact and hands them to UICoverFlow, which reports the focused card
 * through onActiveCard. Update turns taps on that card's prev and next buttons into snippet steps.
 * realCards, currentCardIndex and currentSnippetIndex are shared by these paths, and snippet text
 * comes from keys of the form storysnippet.location.level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;


public class UICardCollection : MonoBehaviour
{
	private const int cardMaxCharCount = 20;
    /// <summary>
    /// -1 means no card is focused yet; the snippet buttons do nothing until the cover flow reports
    /// a card.
    /// </summary>
    private int currentCardIndex = -1;
    [Serializable]
    public class CardMapping
    {
        public string locationName;
        public GameObject template;
    }

    public ArtifactMappings artifactMappings;
    public CardMapping[] artifactCardTemplates;
    public BlurOptimizedCustom blurredCameraEffect;
    public Camera carouselCamera;

	public bool isCurrentlyActive { get; set; }
	public GameObject newItemsAvailable;
	
	/// <summary>
	/// Ids of cards to mark as new. A card whose id is listed gets its NewItem badge, and the list
	/// is emptied on each carousel state change.
	/// </summary>
	public static List<string> isCardPending = new List<string>();
	
	/// <summary>
	/// Id of the running blur tween, kept so a new blur can cancel it first.
	/// </summary>
	private int tweenBlur;
	/// <summary>
	/// The cover flow starts on this card; it is set while the cards are built.
	/// </summary>
	private int startIndex;
	private GameObject[] realCards;
    private int currentSnippetIndex = 0;

    void Start ()
    {
	    isCurrentlyActive = false;
	    AchievementSystem.loadCodeStaticAchievements();
	    newItemsAvailable.SetActive(isCardPending.Count > 0);
    }

    public void toggleCarousel()
    {
        carouselNewState(!isCurrentlyActive);
    }

	void focusCameraAtCardPile()
	{
		MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.CardPile, 2.0f);		
	}
	
    public void carouselNewState(bool showFlag)
    {
        // Nothing happens when the state would not change or while the profile screen or settings
        // panel is open.
        if (isCurrentlyActive == showFlag) return;
        if (UIProfiles.isProfileScreenVisible() || MapScreen.Instance.settingsPanel.activeSelf) return;
	    
	    MapScreen.Instance.hideInfoPanel();
	    MapScreen.Instance.alreadyClickedANode = true;
        isCurrentlyActive = showFlag;
	    currentCardIndex = -1;
	    
	    if (showFlag)
	    {
		    focusCameraAtCardPile();
	    }
	    
        setCameraBlur(isCurrentlyActive);
        setCardsVisibility();
        // Old clones are removed before new ones are built, and closing leaves none because
        // createNewCardObjects returns while inactive.
        deleteAllCards();
        configureInput();
        createNewCardObjects();
	    
	    newItemsAvailable.SetActive(isCardPending.Count > 1);
	    isCardPending.Clear();
	    
        GetComponent<UICoverFlow>().registerCallback(onActiveCard);
        GetComponent<UICoverFlow>().Flow(startIndex);

	    checkAndStartTutorial();
    }

	void checkAndStartTutorial()
	{
		// The key is per profile, so the card collection tutorial runs once for each profile, and
		// the flag is saved at once.
		if(!PlayerPrefs.HasKey("_profile" + Profiles.currentActiveProfileIndex + "_cardCollectionTut") || PlayerPrefs.GetInt("_profile" + Profiles.currentActiveProfileIndex + "_cardCollectionTut", 0) == 0) 
		{
			MapScreen.Instance.tutorials.first(tut => tut.tutorialType == TutorialType.CardCollection).runTutorial();
			
			PlayerPrefs.SetInt("_profile" + Profiles.currentActiveProfileIndex + "_cardCollectionTut", 1);
			PlayerPrefs.Save();
		}
	}
	
    public void setCameraBlur(bool showFlag)
    {
        if (showFlag) cameraBlurFromTo(0, 1);
        else cameraBlurFromTo(1, 0);
    }

    void cameraBlurFromTo(float from, float to)
    {
        LeanTween.cancel(blurredCameraEffect.gameObject, tweenBlur);
        // The blur stays on for the whole fade whenever either end is full. After the fade it
        // stays on only if it ended at 1, so closing fades out before the effect is disabled.
        blurredCameraEffect.enabled = to == 1 || from == 1;
        tweenBlur = LeanTween.value(blurredCameraEffect.gameObject, from, to, 1).setEase(LeanTweenType.easeOutCubic)
            .setOnUpdate(f => { blurredCameraEffect.fadeAmount = f; }).setOnComplete(() => { blurredCameraEffect.enabled = to == 1; }).id;
    }

    void setCardsVisibility()
    {
        foreach (Transform child in gameObject.transform)
        {
	        // Children whose names start with ArtifactCard_ stay hidden even while the carousel is
	        // open.
	        child.gameObject.SetActive(isCurrentlyActive && !child.name.StartsWith("ArtifactCard_"));
        }
    }

    void deleteAllCards()
    {
        gameObject.FindChildrenByNameStart("card").forEach(go => GameObjectExtensions.Destroy(go));
        GetComponent<UICoverFlow>().clear();
    }

    void configureInput()
    {
        GetComponent<CoverFlowPanDetector>().enabled = isCurrentlyActive;
        GetComponent<CoverFlowTapDetector>().enabled = isCurrentlyActive;
    }
	
	
	
    void createNewCardObjects()
    {
        if (!isCurrentlyActive) return;

        bool noArtifactSoFar = true;
        
        // Counts only cards that got a template, so after null results are filtered out, index
        // still matches the card's position in realCards and the cover flow.
        int index = 0;
        var cardsToUnlock = CollectionSystem.getListOfArtifacts(artifactMappings);
        realCards = cardsToUnlock.asList().map(card =>
        {
            var template = getTemplate(card.location);
            if (template == null) return null;

            var cardObject = Instantiate(template);
            cardObject.transform.SetParent(template.transform.parent, false);
            cardObject.transform.localRotation = template.transform.localRotation;
            cardObject.transform.localPosition = template.transform.localPosition;
            cardObject.SetActive(true);
            cardObject.name = "card";

            var isPending = isCardPending.filter(cp => cp == card.id).Count > 0;
            if (isPending)
            {
                var itemObj = cardObject.FindChildByName("NewItem");
                itemObj.SetActive(true);
            }
            
			var isDescriptionAchievement = !string.IsNullOrEmpty(card.achievementDescription);

			// Progress is appended only to artifact cards that are not yet complete: title Ruins
			// with 2 of 5 pieces reads Ruins  2 / 5.
			var cardText = card.title + ((isDescriptionAchievement || card.unlockedPieces == card.totalNumPieces) ? string.Empty : ("  "+card.unlockedPieces+" / "+card.totalNumPieces));
			var contentText = UILevelCompletion.resolveTextSize(isDescriptionAchievement ? card.achievementDescription : card.description, 9999999);
			// Locked artifacts show the locked text instead of their description, while locked
			// achievements keep their description but get dimmed sprites.
			if (!card.isUnlocked)
			{
				if (!isDescriptionAchievement)
					contentText = Localization.localize("@card.locked@");

				if (isDescriptionAchievement)
				{
					cardObject.FindChildByName("ArtifactGrayedOut").GetComponent<SpriteRenderer>().color = new Color(0,0,0,0.5f);
					cardObject.FindChildByName("TokenCoin").GetComponent<SpriteRenderer>().color = new Color(0,0,0,0.5f);
				}
				cardObject.FindChildByName("Lightrays").GetComponent<SpriteRenderer>().color = cardObject.FindChildByName("Lightrays").GetComponent<SpriteRenderer>().color.withAlpha(0.5f);
			}
			
			if (card.isUnlocked && !isDescriptionAchievement)
			{
				noArtifactSoFar = false;
			    // Spaces are removed and letters lowered, so location Old Town with start level 12
			    // gives storysnippet.oldtown.12.
			    var location = card.location.Replace(" ", string.Empty).ToLower();
			    var fullLocalizationKey = "storysnippet." + location + "." + card.unlockStartLevelNum;
				contentText = Localization.localize(fullLocalizationKey);
			}
			// startIndex follows the last unlocked artifact. Unlocked achievements only move it
			// until the first unlocked artifact is seen, so the order unlocked achievement,
			// artifact, achievement gives 1.
			if(card.isUnlocked)
			{
				if(!isDescriptionAchievement || noArtifactSoFar)
					startIndex = index;
			}


			cardObject.FindChildByName("CardTitle").GetComponent<Text>().text = cardText;
			cardObject.FindChildByName("CardContentText").GetComponent<Text>().text = contentText;
			cardObject.FindChildByName("ArtifactGrayedOut").GetComponent<SpriteRenderer>().sprite = card.sprites[0];
			
			if(!card.isUnlocked)
				cardObject.FindChildByName("Alpha").GetComponent<SpriteRenderer>().color = cardObject.FindChildByName("Alpha").GetComponent<SpriteRenderer>().color.withAlpha(0.75f);
			
            var orgPieceObject = cardObject.FindChildByName("ArtifactPiece");
            // Sprite 0 is the grayed outline; every later sprite becomes its own copy of the
            // ArtifactPiece object.
            for (var spriteIndex = 1; spriteIndex < card.sprites.Length; spriteIndex++)
            {
                var pieceObject = Instantiate(orgPieceObject);
                pieceObject.transform.SetParent(orgPieceObject.transform.parent, false);
                pieceObject.GetComponent<SpriteRenderer>().sprite = card.sprites[spriteIndex];
                pieceObject.SetActive(true);
                pieceObject.name = "ArtifactPiece";
            }

            index++;

            // onActiveCard and the snippet buttons read these values later.
            var cardInfo = cardObject.GetComponent<CardInfoData>();
            cardInfo.isLocked = !card.isUnlocked;
            cardInfo.isAchievement = isDescriptionAchievement;
            cardInfo.location = card.location.Replace(" ", string.Empty).ToLower();
            cardInfo.startLevelNum = card.unlockStartLevelNum;
            cardInfo.numPieces = card.totalNumPieces;
            cardInfo.numUnlockedPieces = card.unlockedPieces;
            return cardObject;
        }).ToArray()
        .filterOutNullElements();

        realCards.forEach(GetComponent<UICoverFlow>().addGameObject);
    }

    void fadeOutNewItemIcon(GameObject cardObject)
    {
        var newItem = cardObject.FindChildByName("NewItem");
        if (newItem == null) return;
        LeanTween.value(newItem, 1, 0.4f, 2.0f).setEase(LeanTweenType.easeInOutCubic).setOnUpdate(f =>
        {
            newItem.GetComponent<SpriteRenderer>().color = newItem.GetComponent<SpriteRenderer>().color.withAlpha(f);
        }).setOnComplete(() => newItem.SetActive(false));
    }

    void onActiveCard(int cardIndex)
    {
	    if (currentCardIndex == cardIndex) return;
	    currentCardIndex = cardIndex;
        var currentCard = realCards[cardIndex].GetComponent<CardInfoData>();

        // The 0.8 second value tween is only a delay before the new-item badge fades. Cancelling
        // tweens on this object first drops the pending fade of a card that was passed over
        // quickly.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, 0, 1, 0.8f).setOnComplete(() =>
        {
            if (currentCard != null && currentCard.gameObject != null)
            {
                fadeOutNewItemIcon(currentCard.gameObject);
            }
        });

	    //disable story snippet related logic for achievement cards
        if (currentCard.isLocked || currentCard.isAchievement) return;

	    
	    
        // Each newly focused artifact starts at its first snippet, with prev hidden, and next and
        // numbering shown only when it has more than one piece.
        currentSnippetIndex = 0;

        currentCard.gameObject.FindChildByName("StorySnippetPrev").SetActive(false);
        currentCard.gameObject.FindChildByName("StorySnippetNext").SetActive(currentCard.numPieces > 1);
        currentCard.gameObject.FindChildByName("StorySnippetNumbering").SetActive(currentCard.numPieces > 1);
        currentCard.gameObject.FindChildByName("StorySnippetNumbering").GetComponent<TextMesh>().text = "1 / " + currentCard.numPieces;

        var location = currentCard.location.Replace(" ", string.Empty).ToLower();
        var fullLocalizationKey = "storysnippet." + location + "." + (currentCard.startLevelNum + currentSnippetIndex);
	    var snippetLocalized = Localization.localize(fullLocalizationKey);
	    
        currentCard.gameObject.FindChildByName("CardContentText").GetComponent<Text>().text = snippetLocalized;
        updateNextButtonColor(currentCard);
    }

    GameObject getTemplate(string locationName)
    {
        // Locations match case-insensitively; with no match, null is returned and the card is
        // skipped.
        var result = artifactCardTemplates.first(template => template.locationName.ToLower() == locationName.ToLower());
        return result == null ? null : result.template;
    }

    void Update()
    {
        // Any left-button release is checked by a raycast from the carousel camera, and the hit
        // collider's name picks the step; the show methods ignore it while no card is focused.
        if (Input.GetMouseButtonUp(0))
        {
            var ray = carouselCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject.name == "StorySnippetPrev")
                    showPrevSnippet();
                else if (hit.collider.gameObject.name == "StorySnippetNext")
                    showNextSnippet();
            }
        }
    }

    void showPrevSnippet()
    {
        if (currentCardIndex == -1) return;
        var currentCard = realCards[currentCardIndex].GetComponent<CardInfoData>();
        if (currentCard.isLocked || currentCard.isAchievement) return;

        currentSnippetIndex--;
        // Clamping keeps the index at 0 on the first snippet, though the panel still refreshes.
        currentSnippetIndex = Mathf.Clamp(currentSnippetIndex, 0, currentCard.numPieces - 1);

        updateSnippetPanel(currentCard, false);
    }

    void showNextSnippet()
    {
        if (currentCardIndex == -1) return;
        var currentCard = realCards[currentCardIndex].GetComponent<CardInfoData>();
        if (currentCard.isLocked || currentCard.isAchievement) return;
        // Next stops at the last unlocked piece: with 3 unlocked, the index goes no higher than 2,
        // and the clamp also caps it at numPieces minus 1.
        if (currentSnippetIndex + 1 >= currentCard.numUnlockedPieces) return;

        currentSnippetIndex++;
        currentSnippetIndex = Mathf.Clamp(currentSnippetIndex, 0, currentCard.numPieces - 1);

        updateSnippetPanel(currentCard, true);
    }

    void updateSnippetPanel(CardInfoData currentCard, bool wasNextClick)
    {
        var nextButton = currentCard.gameObject.FindChildByName("StorySnippetNext");
        var prevButton = currentCard.gameObject.FindChildByName("StorySnippetPrev");

        changeText(currentCard.gameObject, currentCard.location, currentCard.startLevelNum);
        currentCard.gameObject.FindChildByName("StorySnippetNumbering").GetComponent<TextMesh>().text = (currentSnippetIndex + 1) + " / " + currentCard.numPieces;

        // The clicked button stays visible while it bounces. Its own visibility is settled in the
        // completion callback, while the other button updates at once.
        if (wasNextClick)
        {
            prevButton.SetActive(currentSnippetIndex > 0);
            onButtonClick(nextButton, () =>
            {
                nextButton.SetActive(currentCard.numPieces > 1 && currentSnippetIndex < currentCard.numPieces - 1);
                updateNextButtonColor(currentCard);
            });
        }
        else
        {
            nextButton.SetActive(currentCard.numPieces > 1 && currentSnippetIndex < currentCard.numPieces - 1);
            updateNextButtonColor(currentCard);
            onButtonClick(prevButton, () => prevButton.SetActive(currentSnippetIndex > 0));
        }

        fadeOutNewItemIcon(currentCard.gameObject);
    }

    void changeText(GameObject currentCard, string location, int startLevelNum)
    {
        // The key uses currentSnippetIndex as read now, and the text is swapped while squashed to
        // zero width so the change is hidden.
        var fullLocalizationKey = "storysnippet." + location.Replace(" ", string.Empty).ToLower() + "." + (startLevelNum + currentSnippetIndex);
        var snippetLocalized = Localization.localize(fullLocalizationKey);

        var textObject = currentCard.FindChildByName("CardContentText").GetComponent<Text>();
        LeanTween.scaleX(textObject.gameObject, 0f, 0.2f).setOnComplete(() =>
        {
            textObject.text = snippetLocalized;
            LeanTween.scaleX(textObject.gameObject, 1f, 0.2f);
        });
    }

    void onButtonClick(GameObject button, Action onComplete)
    {
        AudioManager.PlaySfx(AudioClips.CarouselSwipe);
        // Plays the swipe sound and bounces the button through scale 0.3 before running
        // onComplete, which may be null.
        LeanTween.scale(button, new Vector3(0.3f, 0.3f, 0.3f), 0.2f).setLoopPingPong().setRepeat(2).setOnComplete(() =>
        {
            if (onComplete != null)
                onComplete();   
        });
    }

    void updateNextButtonColor(CardInfoData currentCard)
    {
        var nextButton = currentCard.gameObject.FindChildByName("StorySnippetNext");
        // Next is darkened when the index is at or past the last unlocked piece, the same point
        // where showNextSnippet refuses; 2 unlocked at index 1 gives 0.321.
        var colorFactor = currentSnippetIndex >= currentCard.numUnlockedPieces - 1 ? 0.321f : 1f;
        nextButton.GetComponent<SpriteRenderer>().color = new Color(colorFactor, colorFactor, colorFactor, 1.0f);
    }
}

/*
 * Shows the levels of the location picked in the previous scene as a cover-flow of cards, with an
 * "n / total" counter and a play button that is disabled for locked levels. Start requires
 * currentLocation to be set beforehand, loads LevelManager data, builds one card per level and
 * hands them to CoverFlow at the remembered index m_CurrentLevel. Play loads the chosen level into
 * MainGameScreen and fades to the "MainGame" scene; back returns to "LocationSelectionScreen".
 * Touch input is forwarded straight to the CoverFlow.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelSelectScreen : MonoBehaviour, ITouchable {

    public Text levelText;
    public UILevelCard levelCardPrefab;

    public UIPlayButton playButton;
    public UIFader fader;

    public Image background;

    public GamePlayProperties gamePlayProperties;

    #region Internal state

    Carousel carousel;
    CoverFlow coverFlow;
    LevelSelectionScreenTextures texManager;

    // All Cards and Levels
    List<GameObject> levelCards = new List<GameObject>();
    List<LevelInfo> levels = new List<LevelInfo>();

    /// <summary>
    /// Static, so the last front card survives scene reloads and initializeCarousel reopens at it.
    /// </summary>
    public static int m_CurrentLevel;

    #endregion

    #region Other

    public static string currentLocation = string.Empty;

    #endregion

    #region Event triggered by Unity

    // Use this for initialization
    void Start ()
    {        
        if (string.IsNullOrEmpty(currentLocation))
        {
            // The scene cannot start without a location, so it fails instead of guessing one.
            throw new System.ApplicationException("Location not set by location selection screen?");
        }

        texManager =  new LevelSelectionScreenTextures(currentLocation);
        // Properties are handed over before load, in the same order as LocationSelectionScreen
        // uses.
        LevelManager.setGamePlayProperties(gamePlayProperties);
        LevelManager.load();
        
        playButton.setDisabled(false);

        loadLocation();
        initializeCarousel();
	}
    #endregion

    #region Internal use

    private void loadLocation()
    {
        Texture2D tex = texManager.get(LSSTextures.Background);
        // The rect spans the whole texture and the pivot (0.5, 0.5) centres the sprite.
        background.sprite = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        levels = LevelManager.getLevelInfosByLocation(LevelSelectScreen.currentLocation);
        prepareLevelCards();

        // Initial counter text; onFrontCardChanged replaces it whenever the front card changes.
        levelText.text = "1 / " + levels.Count;
    }

    private void prepareLevelCards()
    {
        // Example: a 1400-pixel-high display gives 2.0, so cards are drawn at twice the template
        // size; 700 gives 1.0.
        float scaleDownRatio = Screen.currentResolution.height / 700f;
        foreach(LevelInfo lvl in levels)
        {
            UILevelCard copy = Instantiate(levelCardPrefab);
            // Copies share the template's parent, so they sit in the same UI container as the
            // prefab.
            copy.transform.SetParent(levelCardPrefab.transform.parent);
            // levelNumber is zero-based, so level 0 is named "Level 1".
            copy.name = "Level " + (lvl.levelNumber+1);
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localScale = new Vector3(scaleDownRatio, scaleDownRatio, 1);
            copy.gameObject.SetActive(true);

            copy.setTexManager(texManager);
            copy.setLevelInformation(lvl);

            // levelCards and levels are filled in the same order, one card per level, so a card
            // index is also a level index.
            levelCards.Add(copy.gameObject);
        }
    }

    private void initializeCarousel()
    {
        coverFlow = new CoverFlow(onFrontCardChanged);
        coverFlow.centerPosition = new Vector3(0, 0, -450);
        coverFlow.setItems(levelCards);
        coverFlow.setIndex(m_CurrentLevel);
    }
    #endregion

    #region Callback

    public void onFrontCardChanged(int cardIndex)
    {
        levelText.text = (cardIndex + 1) + " / " + levels.Count;
        m_CurrentLevel = cardIndex;
        // cardIndex indexes levels directly, which holds because of the one-to-one card order.
        playButton.setDisabled(levels[m_CurrentLevel].isLocked);
    }

    public void onPlayButtonClick(int index)
    {
        if (index == 999) {
            // This means that this is called by the cheat button hidden in the corner
            // Hack
            GameObject cheatButton = this.gameObject.FindChildByName("CheatButton");
            // This local shadows the playButton field, so the click animation runs on the hidden
            // CheatButton; both branches pass the same level.
            UIPlayButton playButton = cheatButton.GetComponent<UIPlayButton>();
            playButton.onClick(m_CurrentLevel, onSelectButtonAnimComplete);
        } else {
            playButton.onClick(m_CurrentLevel, onSelectButtonAnimComplete);
        }      
    }

    public void onBackButtonClick()
    {
        UIBackButton backButton = (UIBackButton)FindObjectOfType(typeof(UIBackButton));
        // The scene name travels as the callback parameter and is loaded by OnFadeOutComplete.
        backButton.OnClick("LocationSelectionScreen", OnBackButtonAnimComplete);
    }

    private void OnBackButtonAnimComplete(object level)
    {
        OnFadeOutComplete(level);
    }

    void onSelectButtonAnimComplete(object param)
    {
        // Start the loading icon in the middle of the screen, because this is where we are going to load the main game level...I'm lazy...whatever...
        UIIconLoading loadingIcon = (UIIconLoading)this.gameObject.FindChildByName("UIIconLoading").GetComponent("UIIconLoading");
        loadingIcon.Show();

        // param is the level index that onPlayButtonClick passed to UIPlayButton.onClick.
        int levelToLoad = (int)param;
        // Out-of-range indexes wrap to the first level: with 5 levels, index 5 becomes 0.
        if (levelToLoad >= levels.Count)
        {
            levelToLoad = 0;
        }

        // Load the level!
        MainGameScreen.currentLevel = LevelManager.loadLevel(levels[levelToLoad]);

        // The fader later calls OnFadeOutComplete with "MainGame" as the scene name.
        fader.FadeOut(OnFadeOutComplete, "MainGame");
    }

    private void OnFadeOutComplete(object level)
    {
        // Load the next scene
        Application.LoadLevel((string)level);
    }

    #endregion

    #region CoverFlow touch handlers

    public bool onTouchBegin(Vector2 pos)
    {
        // The result tells the input dispatcher whether CoverFlow claimed this touch.
        return coverFlow.onTouchBegin(pos);
    }

    public void onTouchMove(Vector2 pos)
    {
        coverFlow.onTouchMove(pos);
    }

    public void onTouchEnd()
    {
        coverFlow.onTouchEnd();
    }

    #endregion
}

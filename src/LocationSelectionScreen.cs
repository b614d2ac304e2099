/*
 * Shows the map of locations, locking every button after the third and marking locations
 * LevelManager reports as finished. A click on an unlocked button plays its animation, then stores
 * that button's location name in LevelSelectScreen and MapScreen and loads the level selection
 * scene. Start replaces locationNames with a three-entry array, so button indices are looked up in
 * that array rather than the initial list.
 */
using UnityEngine;

public class LocationSelectionScreen : MonoBehaviour {

    /// <summary>
    /// Both the select and back paths load the scene named by this value.
    /// </summary>
    public static string levelSelectionScreen = "MapScreen";
    public static string[] locationNames = {"Nile Delta", "Cairo", "Laguna Veneta", "Venice", "Andalusia", "Granada"};

    public GameObject[] m_Buttons;
    public GameObject m_BackButton;

    public UIFader m_Fader;

    public GamePlayProperties gamePlayProperties;

	// Use this for initialization
	void Start () {
        m_Fader.FadeOut(null, null);
        
        // Load level (so that the lock state of the locations can be loaded
        LevelManager.setGamePlayProperties(gamePlayProperties);
        LevelManager.load();

        // This method of checking for location has changed a bit
        locationNames = new string[3] {"Cairo", "Granada", null};

        // Lock all buttons after the third one
        for (int i = 0; i < m_Buttons.Length; i++ )
        {
            GameObject button = m_Buttons[i];
            UIMapLocation mapLocation = (UIMapLocation)button.GetComponent("UIMapLocation");
            // Buttons 0 to 2 stay unlocked; index 3 and above are locked.
            mapLocation.SetLocked(i > 2);
            // Skips the null entry and indices beyond the array before asking LevelManager.
            if (i < locationNames.Length && locationNames[i] != null)
                mapLocation.SetFinished(LevelManager.isLocationFinished(locationNames[i]));
        }
	}
	
    public void OnSelectButton(int index)
    {
        GameObject button = m_Buttons[index];
        UIMapLocation buttonComp = (UIMapLocation)button.GetComponent("UIMapLocation");
        // Locked buttons ignore clicks, so their animation and scene load never happen.
        if (!buttonComp.GetLocked())
        {
            buttonComp.OnClick(index, OnSelectButtonAnimComplete);
        }
    }

    private void OnSelectButtonAnimComplete(object param)
    {
        // param is the button index from OnSelectButton; both static fields receive the same name.
        LevelSelectScreen.currentLocation = MapScreen.currentLocation = locationNames[(int)param];
        Application.LoadLevel(levelSelectionScreen);
    }

    public void OnBackButton()
    {
        UIBackButton backButton = (UIBackButton)m_BackButton.GetComponent("UIBackButton");
        backButton.OnClick(levelSelectionScreen, OnBackButtonAnimComplete);
    }

    private void OnBackButtonAnimComplete(object level)
    {
        Application.LoadLevel((string)level);
    }
}

/*
 * Pause menu whose buttons play a short pulse before their action runs, with the button index
 * passed through the tween's completion parameter. It registers for pause and reset events on
 * start and unregisters on destroy; unpausing or a reset closes the current front-end screen.
 * OnSelectButtonAnimComplete is virtual, so derived menus can remap indices and hand the rest back
 * to this class.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour, Listener, GamePausedEventListener, GameResettedEventListener 
{
    public GameObject[] m_Buttons;

    public void Start () 
    {
        EventController.register<GamePausedEvent>(this);
        EventController.register<GameResettedEvent>(this);
    }

    public void OnDestroy ()
    {
        EventController.unregisterAll(this);
    }

    public void OnSelectButton (int index)
    {
        if(index >= 0 && index < m_Buttons.Length)
        {
            float animationDuration = 0.1f;
            // Ping-pong with two repeats scales the button to 0.6 and back, 0.1 seconds per leg,
            // before the completion callback fires with the index.
            LeanTween.scale(m_Buttons[index], new Vector3(0.6f, 0.6f, 0.6f), animationDuration)
                .setEase(LeanTweenType.easeInOutSine)
                .setRepeat(2)
                .setLoopPingPong()
                .setOnCompleteParam(index)
                .setOnComplete(OnSelectButtonAnimComplete);
            AudioManager.PlaySfx(AudioClips.Click);
        }
        else
        {
            Debug.Log("Index: " + index + " is out of range. Button Count is: " + m_Buttons.Length.ToString());
        }
    }

    protected virtual void OnSelectButtonAnimComplete (object param)
    {
        int index = (int) param;
        
        switch(index)
        {
            case 0:
                MainGameScreen.gameController.postGameStats("Quit");
			
			    // Outside tutorials, the level's location is stored for both the level select and
			    // map screens; after a tutorial the map is flagged to open the store instead.
			    if (MainGameScreen.currentLevel.location.ToLower() != "tutorials")
			    {
                    LevelSelectScreen.currentLocation = MapScreen.currentLocation = MainGameScreen.currentLevel.location;
			    }
			    else 
			    {
                    //tutorial ended, kick to map.
                    MapScreen.immediatelyGoToStore = true;
			    }

                GameObject.Find("InkSplash").GetComponent<InkSplashEffect>().loadScene(LocationSelectionScreen.levelSelectionScreen);
                // Returns without the selection clearing at the end of the method.
                return;
            case 1:
                MainGameScreen.gameController.postGameStats("Restart");
                GameObject.Find("InkSplash").GetComponent<InkSplashEffect>().loadScene(Application.loadedLevelName);
                break;
            case 2:
                // During loadout selection this button closes the loadout screen; otherwise it
                // posts an event to unpause.
                if (MainGameScreen.gameState == MainGameScreen.UIGameState.LoadoutSelection)
                {
                    FEManager.Instance.CloseCurrentScreen();
                }
                else
                {
                    EventController.submitEvent(new PauseGameEvent(false, false));
                }
                break;
        }
        
        //deselect button
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }
    
    public void onGamePaused(GamePausedEvent e)
    {
        if (!e.paused)
        {
            FEManager.Instance.CloseCurrentScreen();
        }
    }
    
    public void onGameResetted(GameResettedEvent e)
    {
        FEManager.Instance.CloseCurrentScreen();
    }
}

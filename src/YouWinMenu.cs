/*
 * Win-screen variant of the pause menu: index 2 starts the next level, then clears the selection
 * and closes the screen; other indices are handled by the pause menu.
 */
using UnityEngine;

public class YouWinMenu : PauseMenu 
{
    protected override void OnSelectButtonAnimComplete (object param)
    {
        int index = (int) param;

        switch(index)
        {
            case 2:
                MainGameScreen.Instance.startNextLevel();
                break;
            default:
                base.OnSelectButtonAnimComplete(param);
                return;
        }

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        FEManager.Instance.CloseCurrentScreen();
    }
}

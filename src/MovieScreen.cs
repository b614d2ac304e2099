/*
 * Starts the demo when touched: a touch always begins, and on release gameLoad loads saved
 * progress with a forced gameplay reset, sets which demo levels are locked, preloads level 16 and
 * opens the main game scene.
 */
using UnityEngine;

public class MovieScreen : MonoBehaviour, ITouchable
{
    public GamePlayProperties gamePlayProperties;

    public bool onTouchBegin(Vector2 pos)
    {
        return true;
    }
    public void onTouchMove(Vector2 pos)
    {

    }
    public void onTouchEnd()
    {
        gameLoad();
    }

    public void gameLoad()
    {
        // The reset flag is forced on only for the load call and then restored, so the shared
        // properties asset keeps its own setting.
        var oldResetGameplaySet = gamePlayProperties.ResetGamePlayPropertiesAtGameStart;
        gamePlayProperties.ResetGamePlayPropertiesAtGameStart = true;
        LevelManager.setGamePlayProperties(gamePlayProperties);
        LevelManager.load();
        gamePlayProperties.ResetGamePlayPropertiesAtGameStart = oldResetGameplaySet;

        LevelManager.lockLevel("DemoBuild", 0);
        LevelManager.unlockLevel("DemoBuild", 16);
        LevelManager.lockLevel("DemoBuild", 17);
        LevelManager.lockLevel("DemoBuild", 18);

        MainGameScreen.currentLevel = LevelManager.loadLevel(new LevelInfo("DemoBuild", 16));

        Application.LoadLevel("MainGame");

    }
}

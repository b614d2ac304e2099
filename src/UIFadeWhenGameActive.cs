/*
 * Fades this object's Text out over one second on the first frame the game state is neither
 * StartTitle nor GameOver. m_Faded stops it repeating, even when no Text exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFadeWhenGameActive : MonoBehaviour
{
    [HideInInspector]
    public bool m_Faded = false;

    void Update()
    {
        if (!m_Faded && MainGameScreen.gameState != MainGameScreen.UIGameState.StartTitle &&
           MainGameScreen.gameState != MainGameScreen.UIGameState.GameOver)
        {
            Text txt = GetComponent<Text>();
            if (txt != null)
            {
                txt.CrossFadeAlpha(0f, 1f, true);
            }
            m_Faded = true;
        }
    }
}

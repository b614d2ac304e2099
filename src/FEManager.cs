/*
 * Keeps one UI screen active at a time, chosen by name from the m_Screens array. LoadScreen hides
 * the current screen, maps the name to an array index and shows that entry, while any unmatched
 * name leaves no current screen. AdditiveLoadScreen activates a screen on top of others without
 * hiding anything or changing m_CurrentScreen. Instance is only assigned in Start, so it is null
 * before this component has started.
 */
using UnityEngine;
using System.Collections.Generic;

public class FEManager : MonoBehaviour {

    public GameObject[] m_Screens;
	private static Dictionary<string, int> ls;
	private static Dictionary<string, int> lt;

    private static FEManager s_Instance = null;
    public static FEManager Instance
    {
        get
        {
            return s_Instance;
        }
    }

    public GameObject m_CurrentScreen { get; private set; }
    /// <summary>
    /// True only while LoadScreen has set a screen; screens shown through AdditiveLoadScreen do not
    /// count.
    /// </summary>
    public bool IsInUI { get { return m_CurrentScreen != null; } }


	// Use this for initialization
	void Start () {
        s_Instance = this;
	}

    // Update is called once per frame
    void Update()
    {
        
    }


	//replaces the current screen
    public void LoadScreen(string name)
    {
        if (m_CurrentScreen != null)
        {
            m_CurrentScreen.SetActive(false);
        }
        switch (name) {
            case "MapScreen":
                m_CurrentScreen = m_Screens[0];
                break;
            case "LevelSelect":
                m_CurrentScreen = m_Screens[1];
                break;
            case "PauseMenu":
                m_CurrentScreen = m_Screens[2];
                break;
            case "WinMenu":
                m_CurrentScreen = m_Screens[3];
                break;
            case "ReplayLostLevelMenu":
                // Index 5 is used here, so m_Screens needs at least six entries when this name is
                // requested.
                m_CurrentScreen = m_Screens[5];
                break;
            default:
                // Unmatched names clear the current screen; CloseCurrentScreen relies on this.
                m_CurrentScreen = null;
                break;
        }

        if (m_CurrentScreen != null)
        {
            m_CurrentScreen.SetActive(true);
        }
                
    }


	//layers scenes
	public void AdditiveLoadScreen(string name)
	{
		GameObject targetScreen = null;
		switch (name) {
		case "MapScreen":
			targetScreen = m_Screens [0];
			break;
		case "LevelSelect":
			targetScreen = m_Screens [1];
			break;
		case "PauseMenu":
			targetScreen = m_Screens [2];
			break;
		case "WinMenu":
			targetScreen = m_Screens [3];
			break;
		// "WinText" is matched but leaves targetScreen null, so nothing is activated.
		case "WinText":
			break;
		default:
			targetScreen = null;
			break;
		}

		if (targetScreen != null) {
			targetScreen.SetActive (true);
		}
	}


	public void CloseCurrentScreen()
	{
		// No case matches this name, so LoadScreen hides the current screen and then leaves it
		// null.
		LoadScreen("CloseCurrentScreen");
	}
}

/*
 * Shared switches for the match-3 board. Start publishes the component as Instance, and both
 * update flags are reported off while FEManager says a UI is open. Helpers show, hide, start or
 * stop the children of m_BoardAnimatedComponents.
 */
using UnityEngine;

public class Match3Utility : MonoBehaviour {

	private static Match3Utility s_Instance; 

	public GameObject m_BoardAnimatedComponents; 
	private bool m_IsGameplayUpdateEnabled = true;
	private bool m_IsInputUpdateEnabled = true; 

	public static Match3Utility Instance { get { return s_Instance; } }

	/// <summary>
	/// The setter stores only the raw flag, so after setting it true the getter can still return
	/// false while FEManager.Instance.IsInUI is true. Without an FEManager, only the flag counts.
	/// </summary>
	public bool IsGameplayUpdateEnabled { get 
		{
			if( FEManager.Instance != null )
			{
				return m_IsGameplayUpdateEnabled && (FEManager.Instance.IsInUI == false);
			}
			return m_IsGameplayUpdateEnabled; 

		} 
		set{ m_IsGameplayUpdateEnabled = value; } 
	}

	public bool IsInputUpdateEnabled { get 
		{  
			if( FEManager.Instance != null )
			{
				return m_IsInputUpdateEnabled && (FEManager.Instance.IsInUI == false);
			}
			return m_IsInputUpdateEnabled; 
		} 
		set{ m_IsInputUpdateEnabled = value; } 
	}

	// Use this for initialization
	void Start () {
		s_Instance = this; 
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void HideAnimatedComponents()
	{
		ActivateAnimatedComponents(false); 
	}

	public void ShowAnimatedComponents()
	{
		ActivateAnimatedComponents(true); 
	}

	private void ActivateAnimatedComponents(bool isActive)
	{
		GameObject[] children = m_BoardAnimatedComponents.FindChildren();

		if( children != null )
		{
			for( int i = 0; i < children.Length; i++ )
			{
				if( children[i] != null )
				{
					children[i].SetActive(isActive);
				}
			}
		}
	}


	public void StopAnimatedComponents()
	{
		EnableAnimatedComponents(false); 
	}

	public void StartAnimatedComponents()
	{
		EnableAnimatedComponents(true); 
	}

	/// <summary>
	/// Toggles Animator components rather than GameObjects. GetComponentsInChildren skips inactive
	/// objects by default, so animators hidden by HideAnimatedComponents are not reached.
	/// </summary>
	private void EnableAnimatedComponents(bool enabled)
	{
		Animator[] animators = m_BoardAnimatedComponents.GetComponentsInChildren<Animator>();

		if( animators != null )
		{
			for( int i = 0; i < animators.Length; i++ )
			{
				if( animators[i] != null )
				{
					animators[i].enabled = enabled; 
				}
			}
		}
	}

} // EOC

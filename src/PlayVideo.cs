/*
 * Calls the empty playVideo on the first frame and every m_splashScreenTime seconds after that,
 * and asks the movie screen to load the game on every frame a touch is held.
 */
using UnityEngine;

public class PlayVideo : MonoBehaviour {

	public MovieScreen m_movieScreen;
	private float m_timeToWait;
	public GameObject m_UIText;
	public float m_splashScreenTime = 15f;

	// Use this for initialization
	void Start () {
		m_timeToWait = 0f;
	}

	protected void playVideo()
	{
	}
	
	// Update is called once per frame
	void Update () {
		if(m_timeToWait <= 0f){
			playVideo();
			m_timeToWait = m_splashScreenTime;
		}
		else{
			m_timeToWait = m_timeToWait - Time.deltaTime;
		}

		if(Input.touchCount > 0){
			m_movieScreen.gameLoad();
		}
	}
}

/*
 * Deactivates its GameObject m_TimeToWait seconds after each enable; re-enabling restarts the
 * timer.
 */
using UnityEngine;

public class DeactivateAfterDelay : MonoBehaviour {

	float m_TimeStarted;
	public float m_TimeToWait = 5.0f;

	void OnEnable()	 
	{
		m_TimeStarted = Time.time;
	}

	void Update()
	{
		if (m_TimeToWait <= Time.time - m_TimeStarted)
		{
			gameObject.SetActive(false);
		}
	}
}

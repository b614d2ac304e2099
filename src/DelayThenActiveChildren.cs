/*
 * Sets every direct child's active state to m_SetActive once m_TimeToWait seconds have passed
 * since each enable.
 */
using UnityEngine;

public class DelayThenActiveChildren : MonoBehaviour {

	float m_TimeStarted;
	public float m_TimeToWait = 5.0f;
	public bool m_SetActive = true;

	void OnEnable()	 
	{
		m_TimeStarted = Time.time;
	}

	void Update()
	{
		if (m_TimeToWait <= Time.time - m_TimeStarted)
		{
			foreach (Transform trans in transform)
			{
				trans.gameObject.SetActive(m_SetActive);	
			}

			// An infinite start time keeps the check false until the next enable.
			m_TimeStarted = float.PositiveInfinity;
		}
	}
}

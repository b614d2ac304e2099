/*
 * Watches a particle system and, once it has no live particles and at least m_MinimumLifetime
 * seconds have passed since Start or the last Play, either stops the child systems and hides
 * m_EnabledWhilePlaying so it can be played again (m_OnlyPlay), deactivates the object
 * (m_OnlyDeactivate) or destroys it.
 */
using UnityEngine;

public class ParticleFireForget: MonoBehaviour
{
	
	public ParticleSystem m_ParticleSystem;
	public float m_MinimumLifetime = 1.0f;
	public bool m_OnlyDeactivate;
	public bool m_OnlyPlay;
	
	public GameObject[] m_EnabledWhilePlaying;
	
	bool playing;
	ParticleSystem[] m_Systems;
	float m_BornTime;
	
	void Start ()
	{
		// Child systems are gathered only in play mode, the only mode where Play and Update use
		// them.
		if (m_OnlyPlay) {
			m_Systems = GetComponentsInChildren<ParticleSystem> ();
		}
		
		m_BornTime = Time.time;
	}
	
	public void Play ()
	{
		if (playing) {
			return;
		}
		
		if (m_OnlyPlay) {
			foreach (ParticleSystem ps in m_Systems) {
				ps.Play ();
			}
			// Restarting the clock makes the minimum lifetime count from this Play.
			m_BornTime = Time.time;
			
			if (m_EnabledWhilePlaying != null) {
				foreach (GameObject go in m_EnabledWhilePlaying) {
					go.SetActive (true);
				}
			}
		}
		
		playing = true;
	}
	
	void Update ()
	{
		// In play mode nothing is checked until Play is called.
		if (m_OnlyPlay && !playing) {
			return;
		}
		
		if (m_ParticleSystem) {
			bool needsToBeRemoved = (m_ParticleSystem.particleCount == 0 && m_MinimumLifetime <= (Time.time - m_BornTime));
			
			if (needsToBeRemoved) {
				if (m_OnlyPlay) {
					foreach (ParticleSystem ps in m_Systems) {
						ps.Stop ();
					}
					
					if (m_EnabledWhilePlaying != null) {
						foreach (GameObject go in m_EnabledWhilePlaying) {
							go.SetActive (false);
						}
					}
					
					
					playing = false;
				} else {
					if (m_OnlyDeactivate) {
						gameObject.SetActive (false);
					} else {
						GameObject.Destroy (gameObject);
					}
				}
			}
		}
	}
}

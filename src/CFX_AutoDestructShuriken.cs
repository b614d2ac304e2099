/*
 * Polls every half second until the particle system and all its children finish, then either
 * deactivates or destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive ()
	{
		while(true) {
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else
					GameObject.Destroy(gameObject);
				// Leaves the loop so deactivation or destruction happens once.
				break;
			}
		}
	}
}

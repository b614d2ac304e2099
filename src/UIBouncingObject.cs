/*
 * Moves the object yFactor units down from its start position and back again, in an endless eased
 * loop.
 */
using UnityEngine;

public class UIBouncingObject : MonoBehaviour
{
	public float yFactor = 50f;
	public float time = 0.75f;
	
	void Start ()
	{
		var pos = transform.position;
		pos.y -= yFactor;
		
		LeanTween.move(gameObject, pos, time).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
	}
}

/*
 * Stops the attached Camera sending mouse events to any layer, then removes this component.
 */
using UnityEngine;

public class DisableUnityCameraEvents : MonoBehaviour {

	void Start () 
	{
		Camera cam = GetComponent<Camera>();

		cam.eventMask = 0;

		Destroy(this);
	}

}

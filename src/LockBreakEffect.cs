using UnityEngine;

/// <summary>
/// Empty component, possibly attached to prefabs only as a marker.
/// </summary>
public class LockBreakEffect: MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}

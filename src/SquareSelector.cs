/*
 * An empty Unity component whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class SquareSelector : MonoBehaviour {

	public SquareSelector() {
	}

	void Start () {
	}
	
	void Update () {
	
	}
}

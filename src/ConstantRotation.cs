using UnityEngine;

/// <summary>
/// Spins the object about its local axes by a fixed Euler rate, in degrees per second, set in the
/// Inspector.
/// </summary>
public class ConstantRotation : MonoBehaviour {
	public Vector3 m_RotationPerSecond;
	private Quaternion m_RotPerSec;
	
	// Use this for initialization
	void Start () {
		// The rate is converted once, so changes to m_RotationPerSecond after Start have no
		// effect.
		m_RotPerSec = Quaternion.Euler(m_RotationPerSecond);
	}
	
	// Update is called once per frame
	void Update () {
		// Lerping from identity by the frame time takes that fraction of the per-second rotation.
		// Lerp clamps its factor to 1, so a frame longer than a second rotates by at most one
		// second's worth.
		Quaternion stepRotation = Quaternion.Lerp(Quaternion.identity, this.m_RotPerSec, Time.deltaTime);
		transform.localRotation *= stepRotation;
	}
}

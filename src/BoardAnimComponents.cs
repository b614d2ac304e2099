/*
 * Switches a fixed set of board decorations between a powered and an idle animation: three gears,
 * a piston, a gauge arrow, a timer axle and six vials. It does this by writing the same
 * isPoweredUp bool to each object's Animator.
 */
using UnityEngine;
public class BoardAnimComponents : MonoBehaviour {


	public GameObject m_Gear1;
	public GameObject m_Gear2;
	public GameObject m_Gear3;
	public GameObject m_Piston;
	public GameObject m_GaugeArrow;
	public GameObject m_TimerAxelMesh;
	public GameObject m_Vial1;
	public GameObject m_Vial2;
	public GameObject m_Vial3;
	public GameObject m_Vial4;
	public GameObject m_Vial5;
	public GameObject m_Vial6;

	public void ActivateAnimation () {
		EnableAnimation(true);
	}

	public void DeactivateAnimation() {
		EnableAnimation(false);
	}

	/// <summary>
	/// Every field must be assigned and each object must carry an Animator. A missing reference or
	/// Animator throws at that line, and the objects after it keep their previous state.
	/// </summary>
	public void EnableAnimation(bool isEnabled)
	{
		m_Gear1.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Gear2.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Gear3.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Piston.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_GaugeArrow.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_TimerAxelMesh.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Vial1.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Vial2.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Vial3.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Vial4.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Vial5.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);
		m_Vial6.GetComponent<Animator>().SetBool("isPoweredUp", isEnabled);

	}
}

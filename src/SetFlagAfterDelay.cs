/*
 * Once m_Delay seconds have passed since start, sets the named Animator bool to true and disables
 * itself so this happens only once.
 */
using UnityEngine;

public class SetFlagAfterDelay : MonoBehaviour
{
  private float m_StartTime;
  public float m_Delay = 5.0f;
  public string m_Flag = "isStarting";

  void Start()
  {
    m_StartTime = Time.time;
  }

  void Update()
  {
    if (Time.time - m_StartTime > m_Delay)
    {
      enabled = false;

      GetComponent<Animator>().SetBool(m_Flag, true);
    }
  }
}

/*
 * The update is empty, so the component does nothing each frame.
 */
using UnityEngine;

public class NoActivePowerThenKill : MonoBehaviour
{
  void Update()
  {
  }
}

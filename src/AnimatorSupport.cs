/*
 * Sets a named Animator bool parameter to true or false on this object.
 */
using UnityEngine;

public class AnimatorSupport : MonoBehaviour
{
    public void SetBoolToTrue(string flag)
    {
        GetComponent<Animator>().SetBool(flag, true);
    }

    public void SetBoolToFalse(string flag) {
        GetComponent<Animator>().SetBool(flag, false);
    }
}

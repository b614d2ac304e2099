/*
 * Plays this object's Animation component, either its default clip or a named clip.
 */
using UnityEngine;

public class AnimationPlay : MonoBehaviour
{
    public void Play()
    {
        GetComponent<Animation>().Play();
    }

    public void Play(string clipname)
    {
        GetComponent<Animation>().Play(clipname);
    }
}

/*
 * Scales the Animator's speed each frame by smoothed frame time over actual frame time.
 */
using UnityEngine;

public class AnimatorSmoothUpdate : MonoBehaviour
{
    private Animator m_Animator;

    private void Start()
    {
        m_Animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (m_Animator != null)
        {
            m_Animator.speed = Time.smoothDeltaTime / Time.deltaTime;
        }
    }
}

/*
 * Plays a one-shot pop on start: the object grows to 1.2 times its scale while rising by
 * m_YPosOffset, then destroys itself when the move ends.
 */
using UnityEngine;

public class OutlineTextFireForget : MonoBehaviour 
{
	public float m_YPosOffset = 50f;
	public float m_YAnimTime = 0.5f;

	// Use this for initialization
	void Start () 
    {
		float endTargetY = gameObject.transform.position.y + m_YPosOffset;
		LeanTween.scale(gameObject, transform.localScale * 1.2f, m_YAnimTime).setEase(LeanTweenType.easeOutSine);
		LeanTween.moveY(gameObject, endTargetY, m_YAnimTime).setEase(LeanTweenType.easeOutSine).setOnComplete(OnForget);
	}

    private void OnForget()
    {
        Destroy(gameObject);
    }
}

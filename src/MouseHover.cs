using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Scales a button up on pointer enter and back on exit with LeanTween, pausing any Animator so it
/// cannot overwrite the tween's scale.
/// </summary>
public class MouseHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public float scalingRatio = 1.2f;
    private Vector3 originalScale;

    private float scaleDuration = 0.5f;
    private LeanTweenType scaleAnimation = LeanTweenType.easeOutExpo;

    private float scaleBackDuration = 0.5f;
    private LeanTweenType scaleBackAnimation = LeanTweenType.easeOutBounce;
    
    private bool? animatorOriginallyEnabled = null;
    private Animator animator;

    private List<int> LeanTweenIDs = new List<int>();

	// Use this for initialization
	void Start () {
        // The scale at Start is the base for both the enlarged and the restored size, so later
        // scale changes by other code are lost on exit.
        originalScale = this.gameObject.transform.localScale;
        animator = this.gameObject.GetComponent<Animator>();
	}

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Don't process hover event when the delta is 0, i.e. when the map is not being scrolled
        if (eventData.delta.sqrMagnitude == 0f)
        {
            return;
        }

        // Magnify the button!!!
        Vector3 targetScale = originalScale * scalingRatio;

        // Disable animator
        DisableAnimator();
        // Earlier tweens are cancelled first so enter and exit tweens never fight over the scale.
        CancelAllLeanTween();

        // Use LeanTween to scale up smoothly!
        int ID = LeanTween.scale(this.gameObject, targetScale, scaleDuration)
                .setEase(scaleAnimation).uniqueId;
        LeanTweenIDs.Add(ID);
    }

    public void OnPointerExit(PointerEventData eventData)
    {

        // Disable animator
        DisableAnimator();
        CancelAllLeanTween();

        // Use LeanTween to scale back smoothly
        int ID = LeanTween.scale(this.gameObject, originalScale, scaleBackDuration)
        // Enable animator back after animation finishes
                .setOnComplete(() => LeanTween.delayedCall(scaleBackDuration, () => ResetAnimator()))
                .setEase(scaleBackAnimation).uniqueId;
        LeanTweenIDs.Add(ID);
    }

    private void DisableAnimator()
    {
        if (animator != null)
        {
            // Only the first disable records the Animator's state, so repeated enter/exit calls
            // before a reset keep the true original value instead of the forced false.
            animatorOriginallyEnabled = animatorOriginallyEnabled ?? animator.enabled;
            animator.enabled = false;
        }
    }

    private void ResetAnimator()
    {
        if (animator != null)
        {
            // If the model has an animator, resume animation after scaling back
            animator.enabled = this.animatorOriginallyEnabled ?? false;
            // Clearing the stored state lets the next hover record the Animator's state afresh.
            this.animatorOriginallyEnabled = null;
        }
    }

    private void CancelAllLeanTween()
    {
        foreach (int ID in this.LeanTweenIDs)
        {
            LeanTween.cancel(this.gameObject, ID);
        }

        this.LeanTweenIDs.Clear();
    }
}

/*
 * Level selection frame that starts locked. Clicking it while locked makes it shake; otherwise it
 * pulses and then calls the supplied callback. Its lock state exists only as whether the
 * LockedFrame child is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelFrame : MonoBehaviour {

    Vector3 basePosition;
    int activeShakes;

    public void Start()
    {
        setLocked(true);
    }

    /// <summary>
    /// While the frame is locked, onComplete is never called. Otherwise the frame scales to 1.1 and
    /// back twice, 0.1 s each way, and then calls onComplete with onCompleteParam.
    /// </summary>
    public void OnClick(object onCompleteParam, System.Action<object> onComplete){
        if(gameObject.FindChildByName("LockedFrame").activeInHierarchy)
        {
            shake();
            return;
        }
        float duration = 0.1f;
        LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1.1f), duration).setRepeat(2).setLoopType(LeanTweenType.pingPong).setOnCompleteParam(onCompleteParam).setOnComplete(onComplete);
    }

    public void SetLevel(string text) {
        GameObject go = gameObject.FindChildByName("TextLevel");
        if(go != null) {
            Text tm = go.GetComponent<Text>();
            tm.text = text;
        }
    }

    public void SetTime(string text) {
        GameObject go = gameObject.FindChildByName("TextTime");
        if(go != null) {
            Text tm = go.GetComponent<Text>();
            tm.text = text;
        }
    }

    /// <summary>
    /// Star i is shown full when i &lt; count, so a count of 2 fills UIStar0 and UIStar1.
    /// </summary>
    public void SetStars(int count) {
        for(int i = 0; i < 3; i++)
        {
            GameObject star = gameObject.FindChildByName("UIStar" + i);
            if(star != null) {
                GameObject full = star.FindChildByName("StarFull");
                if(full != null) {
                    full.SetActive(i < count);
                }
            }
        }
    }

    public void setLocked(bool locked)
    {
        gameObject.FindChildByName("LockedFrame").SetActive(locked);
    }

    /// <summary>
    /// activeShakes counts overlapping shakes, so the rest position is saved only when no shake is
    /// running. A click during a shake therefore reuses that position instead of saving a displaced
    /// one.
    /// </summary>
    void shake()
    {
        if(activeShakes == 0)
            basePosition = transform.localPosition;
        activeShakes++;
        LeanTween.value(gameObject, 0f, 1f, 0.3f).setOnUpdate(updateShake).setOnComplete(completeShake);
    }

    /// <summary>
    /// t runs from 0 to 1; x makes two sine cycles and y one and a half, with an amplitude of 15
    /// that falls linearly to zero. At t = 0.125, vx = 1 and the amplitude is 13.125.
    /// </summary>
    void updateShake(float t)
    {
        var vx = Mathf.Sin(t * Mathf.PI * 4);
        var vy = Mathf.Sin((t+1f) * Mathf.PI * 3);

        var v = new Vector3(vx, vy, 0f) * 15 * (1f-t);

        transform.localPosition = basePosition + v;
    }

    void completeShake()
    {
        activeShakes--;
        transform.localPosition = basePosition;
    }
}

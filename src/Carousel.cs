/*
 * Lays out a row of card objects around a selected index and moves them from touch callbacks.
 * Dragging adds to a fractional offset t, which positionCards turns into position, scale, tint and
 * draw order for each card, stepping the index when the offset passes a whole card. On release a
 * fast flick is played out through LeanTween into autoSwipe; otherwise finishSwipe tweens to a
 * neighbour or cancelSwipe back to the current card. onChangeHandler gets each new index, and
 * setItems must come before touches, since release handling uses the first item.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class Carousel  : ITouchable {

    private int numLayers;
    private float spread;
    private Vector3 center;
    private float MARGIN = 0;
    private int currentIndex = 0;
    private Action<int> onChangeHandler;
    private float percentageMoved = 0;
    private Vector2 m_StartTouch;

    List<GameObject>  items = new List<GameObject>();

    public Carousel(Vector3 center, float spread, int numLayers  = 3, Action<int> onChangeHandler = null)
    {
        this.center = center;
        this.spread = spread;
        this.numLayers = numLayers;
        this.onChangeHandler = onChangeHandler;
    }

    public void setItems(List<GameObject> items)
    {
        // The list is copied, so later changes to the caller's list don't reach the carousel.
        this.items = new List<GameObject>(items);
        initializeItems();
    }

    private void initializeItems()
    {
        currentIndex = 0;
        positionCards(0);
    }

    private Vector2 lastTouchPos;
    private Vector2 oneBeforeLastTouchPos;
    private float touchStartTime;

    public bool onTouchBegin(Vector2 pos) 
    {
        m_StartTouch        = pos;
        lastTouchPos        = pos;
        oneBeforeLastTouchPos = pos;
        touchStartTime      = Time.time;

        percentageMoved = 0;
        t = 0;
        return true;
    }

    private float t;
    public void onTouchMove(Vector2 pos) 
    {
        Vector2 delta =  pos - lastTouchPos;

        oneBeforeLastTouchPos = lastTouchPos;
        lastTouchPos = pos;
        
        // Dragging 200 pixels left adds 1 to t, one full card forward; dragging right moves
        // backward.
        t += -delta.x * 0.005f;
        positionCards(t);
    }

    private Vector2 transformToWorldspace(Vector2 vec)
    {
        // Projects the parent's screen point plus the delta back to world space and subtracts the
        // parent, turning a pixel delta into world units at that depth.
        Vector3 conversion = Camera.main.WorldToScreenPoint(this.items[0].transform.parent.transform.position);
        Vector3 a = Camera.main.ScreenToWorldPoint(conversion + (Vector3)vec);
        return a - this.items[0].transform.parent.transform.position;
    }

    public void onTouchEnd() 
    {
        
        // This is the current time, so velocity is the last move step divided by the whole touch
        // duration.
        float timeElapsed =  Time.time;
        Vector2 delta = lastTouchPos - oneBeforeLastTouchPos;
        delta = transformToWorldspace(delta);
        Vector2 velocity =   delta / (timeElapsed - touchStartTime);
        float pct  =  velocity.x/2000;

        // A flick needs |velocity.x| above 6 world units per second (0.003 × 2000); its duration
        // is |velocity.x| / 100 capped at 1 second, e.g. 50 gives 0.5 s.
        float minDir = .003f;
        float duration = Mathf.Abs(Mathf.Clamp(velocity.x / 100.0f, -1, 1));
        
        if (  (pct > minDir || pct < -minDir))
        {
            //if not at zero or at end
            if (currentIndex != 0 && currentIndex != (items.Count - 1))
            {
                // Each tweened value from -pct toward 0 is added to t by autoSwipe, a decaying
                // push in the flick direction, and finishSwipe then settles on a neighbour; at the
                // first or last card a flick falls through to the checks below.
                LeanTween.value(this.items[0].gameObject, -pct, 0f, duration).setOnUpdate((float w) => autoSwipe(w)).setOnComplete(()=> finishSwipe());
                return;
            }
        }

        // Without a flick the move commits only past half a card, and at either end it always
        // springs back.
        if (Mathf.Abs(percentageMoved) > 0.5f)
        {
            if (currentIndex != 0 && currentIndex != (items.Count - 1))
                finishSwipe();
            else
                cancelSwipe();
        }
        else
        {
            cancelSwipe();
        }
    }

    private void finishSwipe()
    {
        // Duration is half the offset in seconds, e.g. t = 0.6 gives 0.3 s; the tween ends at
        // exactly ±1, so positionCards doesn't step the index and onFinishedMove does.
        if (t < 0)
        {
            LeanTween.value(this.items[0].gameObject, t, -1.0f,Mathf.Abs(t * 0.5f)).setEase(LeanTweenType.easeOutCirc).setOnUpdate((float w) => positionCards(w)).setOnCompleteParam(-1).setOnComplete((System.Object w) => onFinishedMove(w));
        }else {
            LeanTween.value(this.items[0].gameObject, t, 1.0f,Mathf.Abs(t * 0.5f)).setEase(LeanTweenType.easeOutCirc).setOnUpdate((float w) => positionCards(w)).setOnCompleteParam(1).setOnComplete((System.Object w) => onFinishedMove(w));
        }
    }

    private void cancelSwipe()
    {
        // Springs back to offset 0 without changing the index or notifying.
        LeanTween.value(this.items[0].gameObject, t, 0, Mathf.Abs(t *0.5f)).setEase(LeanTweenType.easeOutCirc).setOnUpdate((float w) => positionCards(w));
    }

    private void autoSwipe(float x){
        t += x;
        positionCards(t);
    }

    private void onFinishedMove(System.Object w)
    {
        int next = (int)w;
        currentIndex += next;
        
        // Clamped so a step past either end keeps the index in range.
        if (currentIndex < 0) currentIndex = 0;
        if (currentIndex >= items.Count) currentIndex = items.Count - 1;
        notifyCallback();
        positionCards(0);
    }

    private void notifyCallback()
    {
        if (this.onChangeHandler != null)
             this.onChangeHandler(currentIndex);
    }

    private void positionCards(float am)
    {
        percentageMoved = am;
        // Past a whole card while dragging, the index steps and t resets so the drag continues
        // from the new card; at the last card the index is restored and layout is skipped.
        if (percentageMoved > 1)
        {
            currentIndex++;
            if (currentIndex >= items.Count)
            {
                currentIndex = items.Count - 1;
                return;
            }else
            { 
                percentageMoved = 0;
                t = 0;
                notifyCallback();
            }
            
        }
        else if (percentageMoved < -1)
        {
             currentIndex--;
             if (currentIndex < 0)
             {
                currentIndex = 0;
                return;
             }else
             {
                percentageMoved = 0;
                t = 0;
                notifyCallback();
            }
        }
        percentageMoved = Mathf.Clamp(percentageMoved, -1, 1);

        for (int i = 0; i < items.Count; i++)
        {
            GameObject item = items[i];
            int s = i - currentIndex;
            
            // Scale falls linearly with distance d = s - percentageMoved: with numLayers 3 the
            // center card is 1, neighbours 2/3 and cards two away 1/3.
            float selectionRadius = (-Mathf.Abs((s - percentageMoved)) + numLayers) * (1.0f/ numLayers);
            // The two-argument Vector3 keeps y and sets local z to 0.
            item.transform.localPosition = new Vector3(center.x + helperFunc(s - percentageMoved) * (spread + MARGIN), item.transform.localPosition.y);
            item.transform.localScale = new Vector3(selectionRadius, selectionRadius, selectionRadius);

            GameObject innerChild = item.FindChildByName("LevelcardPrefab1");
            // Gray tint is scale squared, e.g. 4/9 ≈ 0.44 for a neighbour, so farther cards are
            // darker.
            innerChild.GetComponent<UnityEngine.UI.Image>().color = new Color((selectionRadius*selectionRadius), (selectionRadius * selectionRadius), (selectionRadius * selectionRadius));
            // Draw order is numLayers - 1 - |d| rounded, putting the center card (2 with three
            // layers) in front.
            item.GetComponent<Canvas>().sortingOrder = (int)Mathf.Round(- Mathf.Abs((s - percentageMoved)) + numLayers -1);
        }
    }

    private float helperFunc(float x)
    {
        // Steep near 0 and about 1 per card farther out: helperFunc(1) ≈ 3.66 and helperFunc(2) ≈
        // 5.18, so neighbours sit far out and the rest close in.
        return x * 1.0f + Mathf.Atan(x*2.0f) * 2.4f;
    }

    public int getCurrentIndex()
    {
        return currentIndex;
    }

}

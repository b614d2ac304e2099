/*
 * Shows a result of up to three stars by resetting all three sprites to empty, then popping in
 * filled copies in order, star1, star2, star3, each waiting for the previous animation to finish.
 * onComplete fires once, either after the last star that is animated or at once when amountStars
 * is below 1, and values above 3 still animate only three stars.
 */
using System;
using UnityEngine;

public class UIGameSummaryStars : MonoBehaviour
{
    public SpriteRenderer star1;
    public SpriteRenderer star2;
    public SpriteRenderer star3;
    public Sprite starEmpty;
    public Sprite starFull;

    public void setValue(int amountStars, Action onComplete)
    {
        star1.sprite = starEmpty;
        star2.sprite = starEmpty;
        star3.sprite = starEmpty;

        int amountStarsTmp = amountStars;

        // Example: for amountStars 2, star1 and then star2 animate, then afterSecond sees 2 < 3
        // and calls onComplete without touching star3.
        Action afterThird = () => {
            if (onComplete != null)
            {
                onComplete();
            }
        };

        Action afterSecond = () =>
        {
            if (amountStarsTmp >= 3)
            {
                animateStar(star3.gameObject, afterThird);
            } else
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        };

        Action afterFirst = () =>
        {
            if (amountStarsTmp >= 2)
            {
                animateStar(star2.gameObject, afterSecond);
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        };

        if (amountStars >= 1)
        {
            animateStar(star1.gameObject, afterFirst);
        }
        else if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// The original star is left unchanged: a clone showing starFull is parented to it, placed on
    /// it, drawn one sorting order above, and scaled from zero to its parent's size with an
    /// overshooting ease, and onComplete runs when that 0.5 s tween ends.
    /// </summary>
    private void animateStar(GameObject star, Action onComplete)
    {
        var instantiatedStar = UnityEngine.Object.Instantiate(star);
        instantiatedStar.transform.SetParent(star.transform, false);
        instantiatedStar.transform.localScale = Vector3.zero;
        instantiatedStar.transform.position = star.transform.position;
        instantiatedStar.transform.rotation = star.transform.rotation;
        instantiatedStar.GetComponent<SpriteRenderer>().sprite = starFull;
        instantiatedStar.GetComponent<SpriteRenderer>().sortingOrder += 1;

        LeanTween.scale(instantiatedStar, Vector3.one, 0.5f)
                 .setEase(LeanTweenType.easeOutBack)
                 .setOnComplete(() => {
                     if (onComplete != null)
                     {
                         onComplete();
                     }
                 });
    }
}

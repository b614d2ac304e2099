/*
 * Sends a particle effect toward a power's position. goTo tints the particles and finds the first
 * targetPositions entry whose type matches. It tweens the object there over 1.5 seconds, then
 * turns new particles black and destroys the object four seconds later. Without a match, nothing
 * moves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIFairyDustToPower : MonoBehaviour
{
    [Serializable]
    public class PowerTransform {
        public PowerType type;
        public Vector3 position;
    }

    public PowerTransform[] targetPositions;

    ParticleSystem ps;

    // Use this for initialization
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void goTo(PowerType type, Color color)
    {
        // Fetched again in case goTo runs before Start.
        if (ps == null)
        {
            ps = GetComponent<ParticleSystem>();
        }

        ps.startColor = color;

        foreach (var v in targetPositions)
        {
            if (v.type == type)
            {
                LeanTween.move(this.gameObject, v.position, 1.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
                    ps.startColor = Color.black;

                    DestroyObject(this.gameObject, 4);
                });
                break;
            }
        }
    }

}

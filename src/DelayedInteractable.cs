/*
 * Makes this object's Button interactable after 0.2 seconds, only once, because the countdown
 * stops at its first negative value.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayedInteractable : MonoBehaviour {
    float m_Countdown = 0.2f;

    void Update() {
        if (m_Countdown >= 0) {
            m_Countdown -= Time.deltaTime;

            if (m_Countdown < 0) {
                var button = GetComponent<Button>();
                button.interactable = true;
            }
        }
    }
}

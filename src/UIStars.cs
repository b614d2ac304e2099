/*
 * Shows a rating of up to three stars by switching full and empty child images.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStars : MonoBehaviour {
    public void setStars(int stars) {
        // For example, stars=2 shows Star1 and Star2 full and Star3 empty.
        for (int i = 1; i < 4; i++) {
            transform.FindChild("Star" + i + "/Star_Full").gameObject.SetActive(i <= stars);
            transform.FindChild("Star" + i + "/Star_Empty").gameObject.SetActive(i > stars);
        }
    }
}

/*
 * Shows a level number with digit sprites, reduced to the range 0–99. A single digit sits centred
 * in imageFor0X. With two digits, the ones go to imageFor0X at x 4.8 and the tens to imageForX0 at
 * x -4.8, so numbers needs sprites for indices 0 to 9.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelNumber : MonoBehaviour {
	public Image imageFor0X;
	public Image imageForX0;
	public Sprite[] numbers;
	
	int number;
	
	public void setNumber(int number) {
		// Example: -123 becomes 23, which shows 2 on the left and 3 on the right.
		this.number = Mathf.Abs(number) % 100;
		
		if (this.number > 9) {
			createTwoDigitNumber();
		} else {
			createOneDigitNumber();
		}
	}
	
	void createOneDigitNumber() {
		imageFor0X.sprite = numbers[number];
		imageFor0X.transform.localPosition = new Vector3(0.0f, imageFor0X.transform.localPosition.y, 0.0f);
		imageForX0.gameObject.SetActive(false);
	}
	
	void createTwoDigitNumber() {
		imageFor0X.sprite = numbers[number % 10];
		imageFor0X.transform.localPosition = new Vector3(4.8f, imageFor0X.transform.localPosition.y, 0.0f);
		
		imageForX0.gameObject.SetActive(true);
		imageForX0.sprite = numbers[number / 10];
		imageForX0.transform.localPosition = new Vector3(-4.8f, imageFor0X.transform.localPosition.y, 0.0f);
	}
}

/*
 * Shows a lock with a chosen number of keyholes. setNumberOfTotalKeyHoles must run first, because
 * it picks and activates the set that the other two methods work on.
 */
using UnityEngine;

public class UIKeyedLock :MonoBehaviour {
	public GameObject[] keyHoleSets;
	
	public GameObject activeSet { get; private set; }
	
	public void setNumberOfTotalKeyHoles(int num) {
		// num is 1-based, so 3 selects keyHoleSets[2]; a value outside the array's range throws.
		activeSet = keyHoleSets[num - 1];
		activeSet.SetActive(true);
	}
	
	public void setNumberOfVisibleKeyHoles(int num) {
		// Hides the locks beyond num by name, so with 4 children and num 2 it hides lock3 and
		// lock4.
		for (int i = num; i < activeSet.transform.childCount; i++) {
			activeSet.FindChildByName("lock" + (i + 1)).SetActive(false);
		}
	}
	
	public GameObject getNextLock() {
		int num = activeSet.transform.childCount;
		// Scans the children from last to first and returns the last active one, or null when none
		// is active.
		for (int i = num - 1; i >= 0; i--) {
			bool activeTag = activeSet.transform.GetChild(i).gameObject.activeSelf;
			if (activeTag) {
				return activeSet.transform.GetChild(i).gameObject;
			}
		}
		return null;
	}
}

/*
 * Builds the profile selection screen from a template, tracks the chosen active slot, and carries
 * out deletion and closing. Start fills the slots from Profiles. Slots report activation back
 * through onActiveSlotChanged, and onCloseProfiles commits that index and reloads the map.
 * Deleting takes two steps: deleteSlot opens a confirmation dialog and records the index, and
 * onDeleteYes or onDeleteNo finishes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProfiles : MonoBehaviour {
	public int amountProfileSlots = 6;
	public GameObject deleteConfirmationDialog;
	public GameObject profileSlots;
	public GameObject profileSlotTemplate;
	UIProfileSlot[] slots;
	int slotIndexMarkedForDeletion = -1;
	static GameObject _instance;
	int markedAsActiveSlot = 0;

	void Start () {
		_instance = gameObject;

		// Remove any children
		for(int i = 0; i < profileSlots.transform.childCount; ++i) {
			GameObject child = profileSlots.transform.GetChild(i).gameObject;
			// Keeps the template child so it can be cloned below.
			if(child.name.Contains("Template")) {
				continue;
			}

			GameObjectExtensions.Destroy(child);
		}

		// Now create the 6 slots
		slots = new UIProfileSlot[amountProfileSlots];
		for(int i = 0; i < amountProfileSlots; ++i){
			GameObject go = (GameObject)Object.Instantiate(profileSlotTemplate);

			go.transform.SetParent(profileSlots.transform, false);
			go.SetActive(true);

			go.name = "slot" + i;
			// Each clone's index matches its position in Profiles.profileNames, which must hold at
			// least amountProfileSlots entries.
			slots[i] = go.GetComponent<UIProfileSlot>();
			slots[i].slotIndex = i;
			slots[i].setSlotActive(i == Profiles.currentActiveProfileIndex);
			slots[i].setEmpty(string.IsNullOrEmpty(Profiles.profileNames[i]));
			slots[i].currentProfileName = Profiles.profileNames[i];
		}
	}

	public void deleteSlot(int slotIndex) {
		this.deleteConfirmationDialog.SetActive(true);
		slotIndexMarkedForDeletion = slotIndex;
	}
	public void onDeleteYes() {
		// Requires deleteSlot to have recorded an index first.
		slots[slotIndexMarkedForDeletion].currentProfileName = string.Empty;
		slots[slotIndexMarkedForDeletion].setEmpty(true);
		slots[slotIndexMarkedForDeletion].setSlotActive(false);
		// If the deleted slot was the active one, slot 0 becomes active and is reported through
		// onActiveSlotChanged.
		checkForActiveSlots();

		Profiles.deleteSlotContents(slotIndexMarkedForDeletion);

		this.deleteConfirmationDialog.SetActive(false);
		slotIndexMarkedForDeletion = -1;
	}

	public void onDeleteNo() {
		this.deleteConfirmationDialog.SetActive(false);
		slotIndexMarkedForDeletion = -1;
	}

	void checkForActiveSlots() {
		// At least one slot must be active
		bool isThereAnyActiveSlot = slots.filter((slot)=> { return slot.getSlotActive(); }).Length > 0;
		if(!isThereAnyActiveSlot) {
			slots[0].setSlotActive(true);
		}
	}

	public void onActiveSlotChanged(int index) {
		markedAsActiveSlot = index;
	}

	public void onCloseProfiles() {
		gameObject.SetActive(false);
		// The selection is saved only here, so closing the screen is the commit point.
		Profiles.setActiveSlot(markedAsActiveSlot);
		TouchKit.removeAllGestureRecognizers();
		GameObject.Find("InkSplash").GetComponent<InkSplashEffect>().loadScene("MapScreen");
		MapScreen.Instance.hudObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		MapScreen.Instance.settingsPanel.SetActive(false);
	}

	public static bool isProfileScreenVisible() {
		// Reflects the instance whose Start ran last.
		return _instance != null && _instance.activeSelf; 
	}

	public void OnRectTransformDimensionsChange() {
		// Cells span the full panel width, with height equal to width / 6.833; a width of 683.3
		// gives cells 100 high.
		profileSlots.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(profileSlots.GetComponent<Image>().rectTransform.rect.width, profileSlots.GetComponent<Image>().rectTransform.rect.width / 6.833f);
	}
}

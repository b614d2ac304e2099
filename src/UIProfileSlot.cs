/*
 * Drives one editable profile slot: a hover highlight, name entry with validation, active-slot
 * marking and a delete request. Names typed into the input field go through OnProfileNameChanged,
 * which cleans them, makes them unique against Profiles.profileNames and saves them. Marking a
 * slot active first clears every sibling slot under the same parent, then tells the owning
 * UIProfiles which index is now active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;


public class UIProfileSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
	private string _currentProfileName = string.Empty;
	public string currentProfileName {
		get {
			return _currentProfileName;
		}
		set {
			_currentProfileName = value;
			// Setting the property also pushes the value into the input field.
			inputField.text = _currentProfileName;
		}
	}
	public Image isHovered;
	public InputField inputField;
	public GameObject isActive;
	public GameObject deleteButton;
	public UIProfiles profiles;

	public float hoverEffectTime = 0.4f;

	public int slotIndex { get; set; }
	/// <summary>
	/// Ids of the two hover tweens, so only these are cancelled rather than every tween on the
	/// highlight.
	/// </summary>
	private int hoverTweenId1 = -1;
	private int hoverTweenId2 = -1;
	void Start () {
		isHovered.color = isHovered.color.withAlpha(0);
		// The highlight starts transparent and narrowed to 70% width, which is the same state the
		// exit tweens return to.
		isHovered.transform.localScale = new Vector3(0.70f,isHovered.transform.localScale.y,isHovered.transform.localScale.z);
	}
	public void OnPointerEnter(PointerEventData eventData) {
		LeanTween.cancel(isHovered.gameObject, hoverTweenId1);
		LeanTween.cancel(isHovered.gameObject, hoverTweenId2);
		hoverTweenId1 = LeanTween.scaleX(isHovered.gameObject, 1f, hoverEffectTime).setEase(LeanTweenType.easeInOutSine).id;
		hoverTweenId2 = LeanTween.value(isHovered.gameObject, 0, 1f,hoverEffectTime).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float f) => {
			isHovered.color = isHovered.color.withAlpha(f);
		}).id;
	}
	public void OnPointerExit(PointerEventData eventData) {
		OnInputFocusLost();
	}
	/// <summary>
	/// The highlight stays up while the field has focus, so moving the pointer away during typing
	/// does not hide it.
	/// </summary>
	public void OnInputFocusLost(){
		if(inputField.isFocused){
			return;
		}
		LeanTween.cancel(isHovered.gameObject, hoverTweenId1);
		LeanTween.cancel(isHovered.gameObject, hoverTweenId2);
		hoverTweenId1 = LeanTween.scaleX(isHovered.gameObject, 0.70f, hoverEffectTime).setEase(LeanTweenType.easeInOutSine).id;
		hoverTweenId2 = LeanTween.value(isHovered.gameObject, 1f, 0f, hoverEffectTime).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float f) => {
			isHovered.color = isHovered.color.withAlpha(f);
		}).id;
	}
	public void OnProfileNameChanged(string newProfileName) {
		// First check if it's empty
		if(string.IsNullOrEmpty(newProfileName.Trim()) && !string.IsNullOrEmpty(currentProfileName)) {
			inputField.text = currentProfileName;
			return;
		}
		// Name is at least 1 character
		if(string.IsNullOrEmpty(newProfileName.Trim())) newProfileName = "Player";

		// remove non alpha numeric
		newProfileName = asAlphaNumeric(newProfileName.Trim());

		// but is it a unique name?
		while(Profiles.profileNames.filter((string name, int index)=>{ return name == newProfileName && !(slotIndex == index); }).Count > 0) {
			newProfileName = createUniqueName(newProfileName);
		}

		currentProfileName = newProfileName.Trim().Replace("@;@", string.Empty);

		setEmpty(false);
		setAllSlotsInactive();
		setSlotActive(true);

		AudioManager.PlaySfx(AudioClips.Click);

		Profiles.setProfileName(slotIndex, currentProfileName);
	}
	/// <summary>
	/// Increments the trailing number: "Player9" becomes "Player10", "Player" becomes "Player1",
	/// and "Ann099" becomes "Ann100" because leading zeros are lost in parsing.
	/// </summary>
	string createUniqueName(string name) {
		string numbers = string.Empty;
		for(int i = name.Length - 1; i >= 0; --i) {
			if(char.IsDigit(name[i])) {
				numbers = name[i] + numbers;
			} else {
				break;
			}
		}

		int amountNumbers = numbers.Length;
		if(string.IsNullOrEmpty(numbers)) numbers = "0";
		int number = int.Parse(numbers);
		return name.Substring(0, name.Length - amountNumbers) + (number + 1);
	}
	/// <summary>
	/// Keeps only letters and digits, so "Jo Ann!" becomes "JoAnn"; input made only of symbols
	/// yields an empty name.
	/// </summary>
	string asAlphaNumeric(string input) {
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < input.Length; ++i) {
			if(char.IsLetterOrDigit(input[i])) {
				sb.Append(input[i]);
			}
		}

		return sb.ToString();
	}

	public void setSlotActive(bool active) {
		isActive.SetActive(active);
		if(active) {
			// This is how UIProfiles learns which slot to commit when the profile screen closes.
			profiles.onActiveSlotChanged(slotIndex);
		}
	}

	public bool getSlotActive() {
		return isActive.activeSelf;
	}
	public void setAllSlotsInactive() {
		// Walks all siblings under the shared parent, this slot included.
		transform.parent.GetComponentsInChildren<UIProfileSlot>().forEach((UIProfileSlot slot) => {
			slot.setSlotActive(false);
		});
	}

	public void deleteSlot() {
		profiles.deleteSlot(slotIndex);
	}

	public void setEmpty(bool isEmpty) {
		deleteButton.SetActive(!isEmpty);
	}
	public void OnPointerClick(PointerEventData eventData) {
		// Instant pointer down in InputField
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
		// Forwards a synthetic click so the field takes input on the first click.
		inputField.OnPointerClick(new PointerEventData(UnityEngine.EventSystems.EventSystem.current));

		setAllSlotsInactive();
		setSlotActive(true);

		AudioManager.PlaySfx(AudioClips.Click);
	}

	void Update() {
		// Catches focus gained without a click on the slot, such as keyboard navigation, and makes
		// the slot active.
		if(inputField.isFocused && !isActive.activeSelf) {
			setAllSlotsInactive();
			setSlotActive(true);

			AudioManager.PlaySfx(AudioClips.Click);
		}
	}
}

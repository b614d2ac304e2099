/*
 * Lists the screen's supported resolutions in a dropdown, preselects the current one and reports
 * the chosen Resolution to one registered callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResolutionPicker : MonoBehaviour {
	public Dropdown dropdown;
	public bool interactable {
		get {
			return dropdown.interactable;
		}
		set {
			dropdown.interactable = value;
		}
	}

	void Start() {
		Screen.resolutions.forEach((Resolution res, int index) => {
			// Option order mirrors Screen.resolutions, and OnItemChange depends on that; options
			// already in the dropdown would shift the indices.
			dropdown.options.Add(new Dropdown.OptionData(res.width + "x" + res.height));

			if(res.width == Screen.currentResolution.width) {
				if(res.height == Screen.currentResolution.height) {
					dropdown.value = index;
				}
			}
		});
	}
	System.Action<Resolution> callback;
	public void registerOnItemChanged(System.Action<Resolution> callback) {
		// Replaces any earlier callback, so only one listener is kept.
		this.callback = callback;
	}
	public void OnItemChange(int index) {
		if(callback != null) {
			callback(Screen.resolutions[index]);
		}
	}
}

/*
 * On start, selects the sibling InputField in the event system and simulates a click on it so it
 * takes keyboard input.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class UIAutoFocusInputField : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        var inputfield = GetComponent<InputField>();
        EventSystem.current.SetSelectedGameObject(inputfield.gameObject, null);
        inputfield.OnPointerClick(new PointerEventData(EventSystem.current));
    }
}

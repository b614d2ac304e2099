// Stand-in for Unity's UI, event-system, events and immediate-mode GUI surface: components that
// hold their state (text, colour, sprite, values) and draw nothing. A Button's onClick is a real
// UnityEvent, so the host's click reaches the handler the button names. The scene-management
// namespace holds an empty SceneManager only: a game file has its using and calls nothing in it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine {

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter }
	public enum FontStyle { }

	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public GUIStyle() { }
		/// <summary>
		/// Only normal's textColor is copied over and its background is left null, whereas Unity's
		/// copy constructor copies every setting of the style.
		/// </summary>
		public GUIStyle(GUIStyle other) { normal = new GUIStyleState { textColor = other.normal.textColor }; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; }
	}
	public class GUISkin : Object {
		public GUIStyle button = new GUIStyle();
	}

	/// <summary>Immediate-mode GUI that draws nothing. A control answers a click only when the host names it through clickedLabel.</summary>
	public static class GUI {
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static GUISkin skin { get; } = new GUISkin();
		/// <summary>Set by the host: the label of the button or toggle the next OnGUI pass reports as clicked.</summary>
		public static string clickedLabel;

		static readonly List<string> drawn = new List<string>();
		static int drawnFrame = -1;
		/// <summary>The labels of the buttons and toggles the last OnGUI pass drew, for the host to show and name.</summary>
		public static IReadOnlyList<string> controls => drawnFrame == Time.frameCount ? drawn.ToArray() : new string[0];

		static bool Clicked(string text) {
			if (drawnFrame != Time.frameCount) { drawn.Clear(); drawnFrame = Time.frameCount; }
			if (text != null) drawn.Add(text);
			// A control counts as clicked when its label starts with clickedLabel. The first such
			// control drawn takes the click and clears clickedLabel, so later controls in the pass
			// return false.
			if (clickedLabel == null || text == null || !text.StartsWith(clickedLabel)) return false;
			clickedLabel = null;
			return true;
		}
		public static bool Button(Rect r, string text, GUIStyle style) => Clicked(text);
		public static bool Toggle(Rect r, bool value, string text) => Clicked(text) ? !value : value;
		public static void Box(Rect r, string text, GUIStyle style) { }
		public delegate void WindowFunction(int id);
		public static Rect Window(int id, Rect r, WindowFunction f, string title) { f(id); return r; }
		public static void DragWindow(Rect r) { }
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction a) => listeners.Add(a);
		/// <summary>
		/// Only listeners added in code run here; Unity's UnityEvent also calls the persistent
		/// listeners set up in the editor.
		/// </summary>
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
	[Serializable]
	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) => listeners.Add(a);
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in listeners.ToArray()) a(v); }
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour {
		static EventSystem _current;
		/// <summary>
		/// Found with FindObjectOfType when unset or destroyed, whereas Unity makes current the
		/// EventSystem that was last enabled.
		/// </summary>
		public static EventSystem current { get => _current ? _current : _current = FindObjectOfType<EventSystem>(); set => _current = value; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
		public void SetSelectedGameObject(GameObject go, BaseEventData data) => currentSelectedGameObject = go;
	}

	public class BaseEventData {
		public BaseEventData(EventSystem es) { }
	}
	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem es) : base(es) { }
		public Vector2 position;
		public Vector2 delta;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public float crossFadeTargetAlpha { get; private set; } = 1;
		/// <summary>
		/// Only the target alpha is recorded and color stays as it is; Unity fades the canvas
		/// renderer's alpha over the duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => crossFadeTargetAlpha = alpha;
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
	}

	public class Image : MaskableGraphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}
	public class RawImage : MaskableGraphic { public Rect uvRect = new Rect(0, 0, 1, 1); }

	public class Selectable : UIBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData e) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class InputField : Selectable, IPointerClickHandler {
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string _text = "";
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public bool isFocused { get; private set; }
		public string text { get => _text; set { _text = value ?? ""; onValueChanged.Invoke(_text); } }
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;
		public virtual void OnPointerClick(PointerEventData e) { if (interactable) isFocused = true; }
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		int _value;
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		public int value { get => _value; set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); } }
	}

	public class LayoutGroup : UIBehaviour { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100); }
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager { }
}

// Stand-in for Unity's UI, event-system, events, immediate-mode GUI and scene-management surface:
// components that hold their state (text, colour, sprite, values) and draw nothing. A Button's
// onClick is a real UnityEvent, so the host's click reaches the handler the button names.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine {

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public bool wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { normal = new GUIStyleState { textColor = other.normal.textColor }; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; }
	}
	public class GUISkin : Object {
		public GUIStyle button = new GUIStyle(), label = new GUIStyle(), box = new GUIStyle(), toggle = new GUIStyle(), window = new GUIStyle();
	}
	public class GUIContent {
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	/// <summary>Immediate-mode GUI that draws nothing. A control answers a click only when the host names it through clickedLabel.</summary>
	public static class GUI {
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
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
			if (clickedLabel == null || text == null || !text.StartsWith(clickedLabel)) return false;
			clickedLabel = null;
			return true;
		}
		public static bool Button(Rect r, string text) => Clicked(text);
		public static bool Button(Rect r, string text, GUIStyle style) => Clicked(text);
		public static bool Toggle(Rect r, bool value, string text) => Clicked(text) ? !value : value;
		public static bool Toggle(Rect r, bool value, string text, GUIStyle style) => Toggle(r, value, text);
		public static void Box(Rect r, string text) { }
		public static void Box(Rect r, string text, GUIStyle style) { }
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
		public static void DrawTexture(Rect r, Texture t) { }
		public delegate void WindowFunction(int id);
		public static Rect Window(int id, Rect r, WindowFunction f, string title) { f(id); return r; }
		public static Rect Window(int id, Rect r, WindowFunction f, string title, GUIStyle style) { f(id); return r; }
		public static void DragWindow() { }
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
		public void RemoveListener(UnityAction a) => listeners.Remove(a);
		public void RemoveAllListeners() => listeners.Clear();
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
		public int GetPersistentEventCount() => 0;
	}
	[Serializable]
	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) => listeners.Add(a);
		public void RemoveListener(UnityAction<T0> a) => listeners.Remove(a);
		public void RemoveAllListeners() => listeners.Clear();
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in listeners.ToArray()) a(v); }
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour {
		static EventSystem _current;
		public static EventSystem current { get => _current ? _current : _current = FindObjectOfType<EventSystem>(); set => _current = value; }
		public GameObject currentSelectedGameObject { get; private set; }
		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
		public void SetSelectedGameObject(GameObject go, BaseEventData data) => currentSelectedGameObject = go;
		public bool IsPointerOverGameObject() => false;
	}

	public class BaseEventData {
		public BaseEventData(EventSystem es) { }
		public GameObject selectedObject;
		public bool used { get; private set; }
		public void Use() => used = true;
	}
	public enum PointerInputButton { Left, Right, Middle }
	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem es) : base(es) { }
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public int clickCount = 1;
		public PointerInputButton button;
		public GameObject pointerEnter, pointerPress;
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
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public float crossFadeTargetAlpha { get; private set; } = 1;
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => crossFadeTargetAlpha = alpha;
		public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) => color = c;
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
	}
	public class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Text : MaskableGraphic {
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public float lineSpacing = 1;
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize;
	}

	public class Image : MaskableGraphic {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1;
		public bool preserveAspect;
		public void SetNativeSize() { }
	}
	public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect = new Rect(0, 0, 1, 1); }

	public class Selectable : UIBehaviour {
		public bool interactable = true;
		public Graphic targetGraphic;
		public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData e) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler {
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool _isOn;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		public bool isOn { get => _isOn; set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
		public virtual void OnPointerClick(PointerEventData e) { if (interactable) isOn = !isOn; }
	}
	public class ToggleGroup : UIBehaviour { public bool allowSwitchOff; }

	public class Slider : Selectable {
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float _value;
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();
		public float value { get => _value; set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == _value) return; _value = v; onValueChanged.Invoke(v); } }
		public float normalizedValue { get => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }
	}

	public class Scrollbar : Selectable { public float value, size; }
	public class ScrollRect : UIBehaviour { public RectTransform content; public Vector2 normalizedPosition; public float horizontalNormalizedPosition, verticalNormalizedPosition; }

	public class InputField : Selectable, IPointerClickHandler {
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string _text = "";
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public bool isFocused { get; private set; }
		public string text { get => _text; set { _text = value ?? ""; onValueChanged.Invoke(_text); } }
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;
		public virtual void OnPointerClick(PointerEventData e) { if (interactable) isFocused = true; }
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		int _value;
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		public Text captionText;
		public int value { get => _value; set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); } }
		public void RefreshShownValue() { }
		public void ClearOptions() => options.Clear();
		public void AddOptions(List<string> o) => options.AddRange(o.Select(s => new OptionData(s)));
	}

	public class LayoutGroup : UIBehaviour { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; public int constraintCount; }
	public class HorizontalLayoutGroup : LayoutGroup { public float spacing; }
	public class VerticalLayoutGroup : LayoutGroup { public float spacing; }
	public class LayoutElement : UIBehaviour { public float preferredWidth, preferredHeight, minWidth, minHeight; }
	public class ContentSizeFitter : UIBehaviour { }
	public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution = new Vector2(800, 600); }
	public class GraphicRaycaster : UIBehaviour { }
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class Outline : UIBehaviour { public Color effectColor = Color.black; }
	public class Shadow : UIBehaviour { public Color effectColor = Color.black; }
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}
	public static class SceneManager {
		public static Scene GetActiveScene() => new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel };
		public static void LoadScene(string name) => Application.LoadLevel(name);
		public static AsyncOperation LoadSceneAsync(string name) => Application.LoadLevelAsync(name);
	}
}

// Stand-in for the Unity engine's object model: Object with Unity's null rules, GameObject,
// Component, Transform, Behaviour, MonoBehaviour and ScriptableObject. Objects live in the
// stand-in's frame loop (EngineLoop), which calls their lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public enum HideFlags { DontSave = 52 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum Space { World, Self }

	public class Object {
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;
		string _name = "";
		public HideFlags hideFlags;

		public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => instanceId;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object o) => EngineLoop.Destroy(o, 0);
		public static void Destroy(Object o, float t) => EngineLoop.Destroy(o, t);
		public static void DestroyObject(Object o, float t) => EngineLoop.Destroy(o, t);
		public static void DestroyImmediate(Object o) => EngineLoop.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// Any object is accepted here, and the root of its hierarchy is kept. Unity honours
			// DontDestroyOnLoad only for root GameObjects or components on them, and logs a
			// warning otherwise.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static Object Instantiate(Object original) => Cloner.Clone(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object clone = Cloner.Clone(original, null);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}

		public static Object[] FindObjectsOfTypeAll(Type type) => Resources.FindObjectsOfTypeAll(type);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) {
			if (type == typeof(GameObject)) return EngineLoop.Live().Where(g => g.activeInHierarchy).ToArray();
			return TypedArray(type, EngineLoop.Live().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)
					&& (!(c is Behaviour b) || b.enabled)).ToArray());
		}

		/// <summary>As Unity does, the array's element type is the type asked for, so callers may cast it.</summary>
		internal static Object[] TypedArray(Type type, Object[] items) {
			var a = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), items.Length);
			Array.Copy(items, a, items.Length);
			return a;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad, isAsset;
		bool _activeSelf = true;
		/// <summary>
		/// A plain field that takes any string; Unity's tag setter throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; internal set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			if (components.Any(t => typeof(RectTransform).IsAssignableFrom(t))) {
				transform = new RectTransform();
			} else {
				transform = new Transform();
			}
			transform.gameObject = this;
			this.components.Add(transform);
			EngineLoop.Add(this);
			foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			Serialization.InitDefaults(c);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 }) {
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
				}
			}
			components.Add(c);
			EngineLoop.Created(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default;
		}

		/// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
		internal IEnumerable<GameObject> Tree(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform c in transform.children.ToArray())
				foreach (GameObject g in c.gameObject.Tree(includeInactive)) yield return g;
		}

		/// <summary>The first active object with this name; a name with '/' is a path from a root.</summary>
		public static GameObject Find(string name) {
			if (name.Contains('/')) {
				string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in EngineLoop.Live().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)) {
					Transform t = g.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineLoop.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// An undefined tag simply yields null here, while Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => EngineLoop.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		public static GameObject CreatePrimitive(PrimitiveType type) {
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Plane || type == PrimitiveType.Quad) go.AddComponent<MeshCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}
	}

	public class Component : Object {
		GameObject _gameObject;
		public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
		public Transform transform => _gameObject.transform;
		public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) => gameObject.tag == t;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Transform : Component, IEnumerable {
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == this) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) EngineLoop.ActiveChanged(gameObject, !wasActive);
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public void SetSiblingIndex(int i) {
			// Root objects are left where they are here; in Unity the index also reorders root
			// objects within their scene.
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Math.Max(0, Math.Min(i, _parent.children.Count)), this);
		}

		/// <summary>A child by name, or by a path of names separated by '/'.</summary>
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

		public Vector3 position {
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		/// <summary>
		/// The setter takes the shortest rotation from Vector3.forward, whereas Unity sets rotation
		/// to Quaternion.LookRotation(value), which keeps world up. The roll about the new forward
		/// can therefore differ from Unity's.
		/// </summary>
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.FromToRotation(Vector3.forward, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
		public void Rotate(Vector3 euler, Space s) {
			Quaternion q = Quaternion.Euler(euler);
			if (s == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		/// <summary>
		/// Anchors are ignored: this rect is sizeDelta offset by the pivot alone. Unity's rect also
		/// grows by the parent's size times (anchorMax - anchorMin), so the two agree only when
		/// anchorMin equals anchorMax.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public class Behaviour : Component {
		bool _enabled = true;
		internal bool enabledSilently { set => _enabled = value; }
		public bool enabled {
			get => _enabled;
			set {
				if (_enabled == value) return;
				_enabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string method) => StartCoroutine(method, null);
		public Coroutine StartCoroutine(string method, object value) {
			MethodInfo m = EngineLoop.FindMethod(GetType(), method);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			return EngineLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null), method);
		}
		public void StopCoroutine(Coroutine c) => EngineLoop.StopCoroutine(c);
		public void StopAllCoroutines() => EngineLoop.StopAllCoroutines(this);

		public void Invoke(string method, float time) => EngineLoop.Invoke(this, method, time, -1);
	}

	public class ScriptableObject : Object {
		internal static ScriptableObject Make(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.InitDefaults(so);
			return so;
		}

		/// <summary>Awake and OnEnable, as Unity sends them once the asset is loaded.</summary>
		internal void Enable() {
			foreach (string m in new[] { "Awake", "OnEnable" }) EngineLoop.FindMethod(GetType(), m)?.Invoke(this, null);
		}
	}

	public class YieldInstruction { }

	public class CustomYieldInstruction : IEnumerator {
		public virtual bool keepWaiting => false;
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator root;
		internal readonly string methodName;
		internal object waitingFor;
		internal float resumeAt;
		internal bool done, endOfFrame;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner; root = routine; this.methodName = methodName;
			stack.Push(routine);
		}
	}

	public class AsyncOperation : YieldInstruction {
		internal float _progress;
		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : _progress;
		public bool allowSceneActivation = true;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		/// <summary>
		/// Only the one-type constructor exists here, so m_Type1 and m_Type2 stay null; Unity also
		/// offers constructors taking two and three types.
		/// </summary>
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	[AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
	/// <summary>
	/// The bounds are dropped here, while Unity's RangeAttribute keeps them in public min and max
	/// fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string item) { } }
}

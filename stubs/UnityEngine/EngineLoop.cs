// Stand-in for the Unity engine's player loop. Not a Unity name: the host (and the tests) drive it.
// It keeps the live objects, calls the lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy), runs coroutines and Invoke timers, destroys objects at
// the end of the frame, advances Time and loads scenes through the host's scene builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class EngineLoop {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour mb, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static AsyncOperation pendingAsync;

		/// <summary>Seconds one frame advances Time by.</summary>
		public static float frameDuration = 1f / 30f;

		/// <summary>Builds a scene's root objects by name; the host sets it.</summary>
		public static Action<string> sceneBuilder;

		/// <summary>Scene names in build order, for Application.LoadLevel(int) and loadedLevel.</summary>
		public static List<string> sceneNames = new List<string>();

		/// <summary>Called for each Debug.Log line; prints to the console unless replaced.</summary>
		public static Action<LogType, string> log = (type, text) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);

		/// <summary>
		/// A prefab: an asset object outside the scene (inactive, so its scripts don't run, and kept
		/// across scene loads) whose Instantiate clones are active scene objects.
		/// </summary>
		public static GameObject Prefab(string name) {
			var go = new GameObject(name);
			go.SetActive(false);
			go.isAsset = go.keepOnLoad = true;
			return go;
		}

		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToArray();
		internal static void Add(GameObject go) => objects.Add(go);

		/// <summary>Destroys every object, coroutine and timer and resets the clock, for a fresh start.</summary>
		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); deferred.Clear(); building = false; coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			pendingScene = null; pendingAsync = null;
			Time.Reset();
			Input.Reset();
			Screen.Restore();
			Application.loadedLevelName = "";
			Resources.registered.Clear();
			Resources.cache.Clear();
		}

		// ---------------------------------------------------------------- lifecycle

		internal static MethodInfo FindMethod(Type t, string name) {
			if (methodCache.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType) {
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1)
					.OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
			}
			return methodCache[(t, name)] = m;
		}

		/// <summary>Calls a message by name; a returned IEnumerator runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg = null) {
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			object r;
			try {
				r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return true;
			}
			if (r is IEnumerator routine) StartCoroutine(mb, routine);
			return true;
		}

		internal static void Created(Component c) {
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (building) deferred.Add(mb);
			else if (mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static bool building;
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();

		/// <summary>
		/// Builds objects as a scene load does: every object and field is in place before the first
		/// Awake and OnEnable run, in creation order.
		/// </summary>
		public static void BuildScene(Action build) {
			bool outer = !building;
			building = true;
			try { build(); } finally {
				if (outer) {
					building = false;
					MonoBehaviour[] wake = deferred.ToArray();
					deferred.Clear();
					foreach (MonoBehaviour mb in wake) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
				}
			}
		}

		static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.onEnableCalled) {
				mb.onEnableCalled = true; Call(mb, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour mb) {
			if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
		}

		internal static void ActiveChanged(GameObject go, bool nowActive) {
			if (building) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) {
				if (mb.destroyed) continue;
				if (nowActive) Wake(mb);
				else {
					Sleep(mb);
					coroutines.RemoveAll(c => c.owner == mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
			}
		}

		internal static void EnabledChanged(Behaviour b) {
			if (!(b is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Wake(mb); else Sleep(mb);
		}

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

		// ---------------------------------------------------------------- frames

		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, OnGUI, end of frame.</summary>
		public static void RunFrame() {
			Time.BeginFrame(frameDuration);
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Call(mb, "Update");
			LeanTweenHook?.Invoke();
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Call(mb, "LateUpdate");
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Call(mb, "OnGUI");
			StepCoroutines(true);
			ProcessDestroys();
			Input.EndFrame();
			ProcessSceneLoad();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		/// <summary>Runs frames until the predicate holds or the frame budget is spent.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames) {
			for (int i = 0; i < maxFrames; i++) { if (done()) return true; RunFrame(); }
			return done();
		}

		/// <summary>Frames for the given number of game seconds.</summary>
		public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / frameDuration));

		/// <summary>The tween library's per-frame tick, hooked in by the LeanTween stand-in.</summary>
		public static Action LeanTweenHook;

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name = null) {
			if (routine == null) return null;
			var c = new Coroutine(mb, routine, name);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c) { if (c == null) return; c.done = true; coroutines.Remove(c); }
		internal static void StopAllCoroutines(MonoBehaviour mb) {
			foreach (Coroutine c in coroutines.Where(c => c.owner == mb).ToArray()) StopCoroutine(c);
		}

		static bool Waiting(Coroutine c) {
			object w = c.waitingFor;
			switch (w) {
				case null: return false;
				case WaitForSeconds _: return Time.time < c.resumeAt;
				case Coroutine inner: return !inner.done;
				case AsyncOperation op: return !op.isDone;
				case WWW www: return !www.isDone;
				case CustomYieldInstruction cy: return cy.keepWaiting;
				// Yield values not listed here, such as WaitForFixedUpdate, resume on the next
				// frame rather than at the point Unity would wait for.
				default: return false;
			}
		}

		static void StepCoroutines(bool endOfFrame) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.endOfFrame != endOfFrame || c.owner.destroyed || Waiting(c)) continue;
				Step(c);
			}
		}

		/// <summary>Advances a coroutine to its next wait.</summary>
		static void Step(Coroutine c) {
			c.waitingFor = null; c.endOfFrame = false;
			while (c.stack.Count > 0) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
				c.waitingFor = y;
				if (y is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
				if (y is WaitForEndOfFrame) c.endOfFrame = true;
				if (c.owner.destroyed) break;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		// ---------------------------------------------------------------- Invoke

		internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat) =>
			invokes.Add((mb, method, Time.time + time, repeat));

		static void RunInvokes() {
			foreach (var inv in invokes.ToArray()) {
				if (inv.at > Time.time) continue;
				invokes.Remove(inv);
				if (inv.mb.destroyed) continue;
				if (inv.repeat > 0) invokes.Add((inv.mb, inv.method, inv.at + inv.repeat, inv.repeat));
				if (!Call(inv.mb, inv.method)) Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void Destroy(Object o, float t) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			pendingDestroy.Add((o, Time.time + t));
		}

		static void ProcessDestroys() {
			foreach (var d in pendingDestroy.ToArray()) {
				if (d.at > Time.time) continue;
				pendingDestroy.Remove(d);
				DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object o) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go) {
				foreach (Transform c in go.transform.children.ToArray()) DestroyNow(c.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.parent?.children.Remove(go.transform);
				go.destroyed = true;
				go.transform.destroyed = true;
				objects.Remove(go);
			} else if (o is Transform t) {
				DestroyNow(t.gameObject);
			} else if (o is Component c) {
				if (c is MonoBehaviour mb) {
					if (mb.gameObject.activeInHierarchy) Sleep(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
					behaviours.Remove(mb);
					coroutines.RemoveAll(x => x.owner == mb);
					invokes.RemoveAll(x => x.mb == mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		// ---------------------------------------------------------------- scenes

		internal static void RequestScene(string name, AsyncOperation op) { pendingScene = name; pendingAsync = op; }

		/// <summary>Loads a scene now: unloads the current one (all but DontDestroyOnLoad objects) and builds the new.</summary>
		public static void LoadScene(string name) {
			foreach (GameObject g in objects.ToArray()) {
				if (!g.destroyed && g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
			}
			Application.loadedLevelName = name;
			if (!sceneNames.Contains(name)) sceneNames.Add(name);
			Debug.Log("[scene] " + name);
			BuildScene(() => sceneBuilder?.Invoke(name));
		}

		static void ProcessSceneLoad() {
			if (pendingScene == null) return;
			if (pendingAsync != null) {
				pendingAsync._progress = 0.9f;
				if (!pendingAsync.allowSceneActivation) return;
			}
			string name = pendingScene;
			AsyncOperation op = pendingAsync;
			pendingScene = null; pendingAsync = null;
			LoadScene(name);
			if (op != null) op.isDone = true;
		}
	}

	/// <summary>Instantiate: clones a GameObject tree with its components' serialized fields.</summary>
	static class Cloner {
		internal static Object Clone(Object original, Transform parent) {
			if (original is ScriptableObject so) {
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				Serialization.CopyFields(so, copy, null);
				copy.name = so.name + "(Clone)";
				return copy;
			}
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Objects other than GameObjects, components and ScriptableObjects, such as a
			// Material, come back as the same object. Unity's Instantiate would give a new copy.
			if (src == null) return original;
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, map);
			clone.name = src.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, false);
			foreach (var pair in map) {
				if (pair.Key is Component c && !(c is Transform)) Serialization.CopyFields(c, (Component)pair.Value, map);
			}
			foreach (GameObject g in clone.Tree(true).ToArray()) {
				foreach (Component c in g.components.ToArray()) EngineLoop.Created(c);
			}
			return original is Component oc ? map[oc] : clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			if (src.transform is RectTransform srt) {
				go.components.Clear();
				var rt = new RectTransform { gameObject = go, anchorMin = srt.anchorMin, anchorMax = srt.anchorMax, pivot = srt.pivot, sizeDelta = srt.sizeDelta };
				go.transform = rt;
				go.components.Add(rt);
			}
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			// Clones of prefab assets start active even though the asset itself is inactive. Unity
			// keeps an inactive original's clone inactive.
			if (!src.activeSelf && !src.isAsset) go.SetActive(false);
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				// enabledSilently is used so that no OnDisable runs for a component that has not
				// woken yet.
				if (c is Behaviour b && !b.enabled) ((Behaviour)copy).enabledSilently = false;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children) {
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}
	}
}

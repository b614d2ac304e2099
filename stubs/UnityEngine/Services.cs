// Stand-in for the Unity engine's static services: Time, Debug, PlayerPrefs (kept in a file),
// Application, Screen, Input (fed by the host through InputFeed), SystemInfo, Resources (reads the
// copied src/Resources), QualitySettings and WWW/WWWForm (real HTTP, file:// reads the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {

	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Counts only the frame steps the host passes to BeginFrame, not wall-clock time as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		/// <summary>
		/// Unsmoothed: the same value as deltaTime, where Unity averages it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// No cap is applied here; Unity limits deltaTime to Time.maximumDeltaTime.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug {
		static string Text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object m) => EngineLoop.log(LogType.Log, Text(m));
		public static void LogWarning(object m) => EngineLoop.log(LogType.Warning, Text(m));
		public static void LogError(object m) => EngineLoop.log(LogType.Error, Text(m));
		/// <summary>The exception and the first frames of its stack.</summary>
		public static void LogException(Exception e) {
			while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
			EngineLoop.log(LogType.Exception, string.Join("\n", e.ToString().Split('\n').Take(4)).TrimEnd());
		}
	}

	/// <summary>Kept in playerprefs.json under Application.persistentDataPath.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null || loadedFrom != FilePath) {
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Set(string key, object v) => Values[key] = JsonSerializer.SerializeToElement(v);
		public static void SetInt(string key, int v) => Set(key, v);
		public static void SetString(string key, string v) => Set(key, v ?? "");
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int def) =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : def;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string def) =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void DeleteAll() => Values.Clear();
		public static void Save() {
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
		/// <summary>Drops the in-memory copy so the next read comes from the file.</summary>
		public static void Reload() => values = null;
	}

	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2,
		WindowsEditor = 7, IPhonePlayer = 8
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel => EngineLoop.sceneNames.IndexOf(loadedLevelName);
		/// <summary>A desktop player, as the game was built for.</summary>
		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
		public static bool isPlaying => true;
		public static int targetFrameRate = -1;
		public static string productName => "Game";
		public static bool isQuitting { get; private set; }
		/// <summary>
		/// The program's own folder; a Unity player gives its data folder next to the executable
		/// instead.
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		/// <summary>The environment variable PERSISTENT_DATA_PATH points it elsewhere (tests use a temporary folder).</summary>
		public static string persistentDataPath =>
			Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string p && p != ""
				? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);

		public static void LoadLevel(string name) => EngineLoop.RequestScene(name, null);
		public static void LoadLevel(int index) => LoadLevel(EngineLoop.sceneNames[index]);
		public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); EngineLoop.RequestScene(name, op); return op; }
		/// <summary>
		/// Only flags the quit, saves the prefs and logs; unlike Unity, the program goes on
		/// running.
		/// </summary>
		public static void Quit() { isQuitting = true; PlayerPrefs.Save(); Debug.Log("[quit]"); }
	}

	public static class Screen {
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		// The engine starts in the window mode its own key saved.
		const string fullScreenKey = "Screenmanager Is Fullscreen mode";
		public static bool fullScreen;
		static Screen() => Restore();
		internal static void Restore() => fullScreen = PlayerPrefs.GetInt(fullScreenKey, 1) == 1;
		public static float dpi => 96f;
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static Resolution[] resolutions => new[] {
			new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1280, height = 800, refreshRate = 60 },
			new Resolution { width = 1366, height = 768, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		/// <summary>
		/// Applies at once; Unity switches the resolution once the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		/// <summary>
		/// The refresh rate is ignored.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int refreshRate) => SetResolution(w, h, full);
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		internal static Vector3 mouse;
		internal static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] currentTouches = new Touch[0];

		public static Vector3 mousePosition => mouse;
		public static bool GetMouseButton(int b) => buttons[b];
		public static bool GetMouseButtonDown(int b) => buttonsDown[b];
		public static bool GetMouseButtonUp(int b) => buttonsUp[b];
		public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
		/// <summary>
		/// Only values InputFeed set during this frame count, and any other name gives 0; Unity
		/// throws for an axis that is not set up and smooths keyboard axes.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		public static Vector3 acceleration => new Vector3(0, -1, 0);
		/// <summary>
		/// A left-button press from InputFeed also makes a touch, so this is 1 while the mouse is
		/// held; Unity's desktop player reports no touches for mouse clicks.
		/// </summary>
		public static int touchCount => currentTouches.Length;
		public static Touch GetTouch(int i) => currentTouches[i];
		public static bool simulateMouseWithTouches = true;

		internal static void EndFrame() {
			Array.Clear(buttonsDown, 0, 3); Array.Clear(buttonsUp, 0, 3);
			keysDown.Clear();
			foreach (KeyCode k in keysUp) keys.Remove(k);
			keysUp.Clear();
			axes.Clear();
			currentTouches = currentTouches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}
		internal static void Reset() { EndFrame(); keys.Clear(); Array.Clear(buttons, 0, 3); currentTouches = new Touch[0]; mouse = Vector3.zero; }
	}

	/// <summary>The host's side of Input: what it sets here is what Input reports during the next frame.</summary>
	public static class InputFeed {
		/// <summary>Moves the pointer; a held button and a touch follow it.</summary>
		public static void MoveTo(Vector2 pos) {
			Vector2 delta = pos - (Vector2)Input.mouse;
			Input.mouse = pos;
			Input.currentTouches = Input.currentTouches.Select(t => { t.deltaPosition = pos - t.position; t.position = pos; t.phase = TouchPhase.Moved; return t; }).ToArray();
			Input.axes["Mouse X"] = delta.x; Input.axes["Mouse Y"] = delta.y;
		}
		public static void Press(Vector2 pos, int button = 0) {
			Input.mouse = pos;
			Input.buttons[button] = true; Input.buttonsDown[button] = true;
			if (button == 0) Input.currentTouches = new[] { new Touch { fingerId = 0, position = pos, phase = TouchPhase.Began, tapCount = 1 } };
		}
		public static void Release(int button = 0) {
			Input.buttons[button] = false; Input.buttonsUp[button] = true;
			if (button == 0) Input.currentTouches = Input.currentTouches.Select(t => { t.phase = TouchPhase.Ended; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}
		public static void KeyDown(KeyCode k) { Input.keys.Add(k); Input.keysDown.Add(k); }
		public static void KeyUp(KeyCode k) => Input.keysUp.Add(k);
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	/// <summary>A plain desktop machine.</summary>
	public static class SystemInfo {
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static string deviceModel => "Stand-in";
		public static string deviceName => Environment.MachineName;
		public static string deviceUniqueIdentifier => "stand-in-device";
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string processorType => "Stand-in CPU";
		public static int processorCount => Environment.ProcessorCount;
		/// <summary>
		/// A fixed figure whatever the machine has.
		/// </summary>
		public static int systemMemorySize => 8192;
		public static int graphicsMemorySize => 1024;
		public static string graphicsDeviceName => "Stand-in renderer";
		public static string graphicsDeviceVendor => "None";
		public static int graphicsDeviceID => 0;
		public static int graphicsDeviceVendorID => 0;
		public static string graphicsDeviceVersion => "Stand-in 1.0";
		public static int graphicsShaderLevel => 30;
		public static bool graphicsMultiThreaded => false;
		public static int supportedRenderTargetCount => 1;
		public static bool supportsShadows => true;
		public static bool supportsRenderTextures => true;
		public static bool supportsImageEffects => true;
		public static bool supports3DTextures => true;
		public static bool supportsComputeShaders => false;
		public static bool supportsInstancing => false;
		public static bool supportsSparseTextures => false;
		public static bool supportsStencil => true;
		public static bool supportsVibration => false;
		public static bool supportsGyroscope => false;
		public static bool supportsAccelerometer => false;
		public static bool supportsLocationService => false;
		public static bool supportsRenderToCubemap => true;
		public static int npotSupport => 2;
	}

	public static class QualitySettings {
		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int i, bool applyExpensiveChanges) => level = i;
		public static float shadowDistance = 40;
	}

	public class TextAsset : Object {
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
		public override string ToString() => text;
	}

	/// <summary>Reads the project's Resources folder as copied next to the program.</summary>
	public static class Resources {
		/// <summary>Objects the host made for resource paths (prefabs), looked up before the folder.</summary>
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		public static string folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static void Register(string path, Object obj) => registered[path] = obj;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type) {
			if (registered.TryGetValue(path, out Object r) && r) {
				if (type.IsInstanceOfType(r)) return r;
				if (r is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			}
			// A fresh blank object on every call, never cached; Unity gives back the same asset
			// for repeated loads of one path.
			if (Placeholders.IsArt(type)) return Placeholders.Make(type, path);
			string file = FindFile(path);
			// Art and sound are not shipped; an untyped load of such a path (the scripts load sounds
			// so) gets a blank clip.
			if (file == null) return type == typeof(Object) ? Placeholders.Make(typeof(AudioClip), path) : null;
			string key = file + "|" + type.FullName;
			if (cache.TryGetValue(key, out Object cached) && cached) return cached;
			Object result;
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject)) {
				var so = ScriptableObject.Make(type);
				Serialization.FromJson(File.ReadAllText(file), so);
				so.Enable();
				result = so;
			} else if (type == typeof(Object) || type == typeof(TextAsset)) {
				result = new TextAsset(File.ReadAllText(file));
			} else return null;
			result.name = Path.GetFileName(path);
			return cache[key] = result;
		}

		static string FindFile(string path) {
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
		}

		public static Object[] FindObjectsOfTypeAll(Type type) {
			// Only live scene objects and their components; Unity's version also returns loaded
			// assets.
			Object[] all = EngineLoop.Live().SelectMany(g => g.components.Cast<Object>().Prepend(g)).Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray();
			return Object.TypedArray(type, all);
		}
	}

	public sealed class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
	}

	/// <summary>A real HTTP request (POST when a form is given); file:// reads the file as the engine reads such a URL.</summary>
	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;
		public string url { get; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;
		public string text => Encoding.UTF8.GetString(bytes);
		/// <summary>
		/// Always a new blank 2x2 texture; the downloaded bytes are not decoded into an image as
		/// Unity does.
		/// </summary>
		public Texture2D texture => new Texture2D(2, 2) { name = Path.GetFileName(url) };

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			// A local file is read at once; a request runs in the background.
			Func<Task> load = async () => {
				try {
					if (url.StartsWith("file://")) { bytes = File.ReadAllBytes("/" + Uri.UnescapeDataString(url.Substring(7)).TrimStart('/')); return; }
					HttpResponseMessage resp = form == null ? await client.GetAsync(url)
						: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				} catch (Exception e) {
					error = e.InnerException?.Message ?? e.Message;
				}
			};
			task = url.StartsWith("file://") ? load() : Task.Run(load);
		}
		/// <summary>
		/// Does nothing; Unity's Dispose aborts a download still running.
		/// </summary>
		public void Dispose() { }
	}
}

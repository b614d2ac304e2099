// Stand-in for the Unity engine's built-in components and assets. Rendering, particles, animation,
// audio and video are the renderer's and the device's part: here they hold their state only
// (Animator keeps its parameters and state, AudioSource its clip and isPlaying, ParticleSystem its
// flags). Camera maps screen points as a plain orthographic camera; Physics casts rays against
// colliders' boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	// ------------------------------------------------------------------ assets

	public class Shader : Object { }

	/// <summary>
	/// Only Texture2D reports its size here, from its constructor. Width and height are plain
	/// settable fields, while Unity's Texture base reports the size of the real texture.
	/// </summary>
	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public float mipMapBias;
	}
	public enum TextureFormat { ARGB32 = 5 }

	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		/// <summary>
		/// The format and mipmap arguments are ignored, so every texture stores plain Color pixels.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge. Unity clamps or repeats
		/// according to the texture's wrap mode instead.
		/// </summary>
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixels(Color[] c) { Array.Copy(c, pixels, Math.Min(c.Length, pixels.Length)); }
		/// <summary>
		/// This does nothing here. Unity uploads the pixels to the GPU, but in this stub the pixel
		/// array is all the texture there is.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>Reads the active render target, which is blank here.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// This always gives four bytes per pixel in r, g, b, a order, whatever format was asked
		/// for. Unity returns the bytes in the texture's own format.
		/// </summary>
		public byte[] GetRawTextureData() => pixels.SelectMany(p => new[] { ((Color32)p).r, ((Color32)p).g, ((Color32)p).b, ((Color32)p).a }).ToArray();
		public void LoadRawTextureData(byte[] data) {
			for (int i = 0; i + 3 < data.Length && i / 4 < pixels.Length; i += 4) pixels[i / 4] = new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
		}
		/// <summary>An uncompressed PNG of the pixels.</summary>
		public byte[] EncodeToPNG() => Png.Encode(width, height, pixels);
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	/// <summary>A movie that "plays" for its length in game time, then stops.</summary>
	public class MovieTexture : Texture {
		float startedAt = -1;
		public float duration = 3f;
		public bool loop;
		public AudioClip audioClip { get; } = AudioClip.Create("movie", 44100, 1, 44100, false);
		public bool isPlaying => startedAt >= 0 && (loop || Time.time - startedAt < duration);
		public void Play() { if (!isPlaying) startedAt = Time.time; }
		public void Stop() { startedAt = -1; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) => new Sprite { texture = tex, rect = rect, pivot = pivot };
	}

	public class Font : Object { }
	public class RuntimeAnimatorController : Object {
		public AnimationClip[] animationClips = new AnimationClip[0];
	}
	public class AnimationClip : Object {
		public float length = 1f;
	}

	public class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => props.TryGetValue("_MainTex_ST", out object v) ? (Vector2)v : Vector2.zero; set => props["_MainTex_ST"] = value; }
		/// <summary>
		/// This always answers true. Unity answers false for a property the material's shader does
		/// not have.
		/// </summary>
		public bool HasProperty(string name) => true;
		public void SetFloat(string name, float v) => props[name] = v;
		public float GetFloat(string name) => props.TryGetValue(name, out object v) && v is float f ? f : 0;
		public void SetColor(string name, Color c) => props[name] = c;
		public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
		public void SetVector(string name, Vector4 v) => props[name] = v;
		public void SetTexture(string name, Texture t) => props[name] = t;
		public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? v as Texture : null;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds {
			get {
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		/// <summary>
		/// Clear, MarkDynamic and Optimize only touch the arrays kept here, since no GPU mesh
		/// exists.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
		public void MarkDynamic() { }
		public void Optimize() { }
		/// <summary>
		/// This leaves every normal as a zero vector, one per vertex. Unity computes normals from
		/// the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
	}

	public class ShaderVariantCollection : Object {
		public bool isWarmedUp { get; private set; }
		public void WarmUp() { isWarmedUp = true; }
	}

	/// <summary>Holds a clip's name and length; there is no sound.</summary>
	public class AudioClip : Object {
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
	}

	// ------------------------------------------------------------------ components

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// This returns the shared mesh itself, creating one only when there is none. Unity's mesh
		/// getter gives the object its own copy.
		/// </summary>
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class Renderer : Component {
		bool _enabled = true;
		public bool enabled { get => _enabled; set => _enabled = value; }
		Material[] _materials = { new Material((Shader)null) };
		public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; } }
		/// <summary>
		/// This returns the shared material itself. Unity's material getter first replaces it with
		/// a copy owned by this renderer, so edits here reach every renderer sharing it.
		/// </summary>
		public Material material { get => sharedMaterial ??= new Material((Shader)null); set => sharedMaterial = value; }
		public Material[] sharedMaterials { get => _materials; set => _materials = value ?? new Material[0]; }
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Light : Behaviour {
		public float intensity = 1;
		public Color color = Color.white;
	}

	/// <summary>A plain orthographic camera looking down +z: screen pixels map linearly onto the view.</summary>
	public class Camera : Behaviour {
		/// <summary>
		/// When no camera is tagged MainCamera, this falls back to the first camera found. Unity
		/// gives null instead.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? allCameras.FirstOrDefault();
		public static Camera[] allCameras => FindObjectsOfType<Camera>();
		public Color backgroundColor = Color.black;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float depth;
		public int eventMask = -1;
		public RenderTexture targetTexture;
		public float aspect => (float)Screen.width / Screen.height;

		float UnitsPerPixel => orthographicSize * 2f / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p) {
			// The ray starts 1000 units behind the camera along forward, not at its near clip
			// plane as in Unity, so objects behind the camera can be hit.
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)) - transform.forward * 1000f;
			return new Ray(origin, transform.forward);
		}
		/// <summary>
		/// This does nothing, since there is no renderer.
		/// </summary>
		public void Render() { }
	}

	public class Collider : Component {
		bool _enabled = true;
		public bool enabled { get => _enabled; set => _enabled = value; }
		/// <summary>The axis-aligned world box the ray test uses.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Abs(transform.lossyScale));
		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
			hit = default;
			if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds {
			get {
				Vector3 s = Abs(transform.rotation * Vector3.Scale(size, transform.lossyScale));
				return new Bounds(transform.TransformPoint(center), new Vector3(s.x, s.y, Math.Max(s.z, 0.01f)));
			}
		}
	}
	/// <summary>Tested as the box of its mesh (a unit plane in x/z, 10 units wide, when there is none).</summary>
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
		public bool convex;
		public override Bounds bounds {
			get {
				Mesh m = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
				Bounds local = m != null && m.vertices.Length > 0 ? m.bounds : new Bounds(Vector3.zero, new Vector3(10, 0, 10));
				Vector3 s = Abs(transform.rotation * Vector3.Scale(local.size, transform.lossyScale));
				return new Bounds(transform.TransformPoint(local.center), new Vector3(Math.Max(s.x, 0.01f), Math.Max(s.y, 0.01f), Math.Max(s.z, 0.01f)));
			}
		}
	}
	public class Collider2D : Behaviour {
		public Bounds bounds => new Bounds(transform.position, Collider.Abs(transform.lossyScale));
	}
	public class Rigidbody : Component {
		public bool isKinematic;
	}

	public struct RaycastHit {
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics {
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray, maxDistance, -1);
		/// <summary>
		/// The layer mask is ignored, so every enabled collider is tested. Hits are sorted nearest
		/// first, whereas Unity leaves the order of RaycastAll results undefined.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (c.enabled && c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, -1);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(new Ray(origin, direction), out hit);
	}

	public static class GeometryUtility {
		public static Plane[] CalculateFrustumPlanes(Camera c) {
			Vector3 p = c.transform.position;
			float h = c.orthographicSize, w = h * c.aspect;
			return new[] {
				new Plane(c.transform.right, p - c.transform.right * w), new Plane(-c.transform.right, p + c.transform.right * w),
				new Plane(c.transform.up, p - c.transform.up * h), new Plane(-c.transform.up, p + c.transform.up * h),
				new Plane(c.transform.forward, p + c.transform.forward * c.nearClipPlane), new Plane(-c.transform.forward, p + c.transform.forward * c.farClipPlane),
			};
		}
	}

	public static class Gizmos {
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }
	public class Canvas : Behaviour {
		public RenderMode renderMode;
		public int sortingOrder;
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
	}
	public class CanvasGroup : Component {
		public float alpha = 1;
	}

	public static class RectTransformUtility {
		/// <summary>
		/// This always returns true. Unity returns false when the screen point's ray misses the
		/// rectangle's plane.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}

	// ------------------------------------------------------------------ animation, audio, particles

	/// <summary>Keeps its parameters and the state last played or crossfaded to.</summary>
	public class Animator : Behaviour {
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		public string currentState { get; private set; } = "";
		public void SetBool(string name, bool v) => parameters[name] = v;
		public void SetInteger(string name, int v) => parameters[name] = v;
		public void SetTrigger(string name) => parameters[name] = true;
		public void Play(string state) => currentState = state;
		public void CrossFade(string state, float duration) => currentState = state;
	}

	public class Animation : Behaviour, System.Collections.IEnumerable {
		public bool isPlaying { get; private set; }
		public string lastPlayed { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string name) { lastPlayed = name; isPlaying = true; return true; }
		public System.Collections.IEnumerator GetEnumerator() { yield break; }
	}

	/// <summary>Holds the clip, volume and playing state; there is no sound.</summary>
	public class AudioSource : Behaviour {
		float startedAt = -1;
		bool paused;
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		public int priority = 128;
		/// <summary>
		/// A source with no clip counts as playing once Play is called. In Unity it does not play
		/// at all.
		/// </summary>
		public bool isPlaying => startedAt >= 0 && !paused && (loop || clip == null || Time.time - startedAt < clip.length);
		public void Play() { startedAt = Time.time; paused = false; }
		public void Stop() { startedAt = -1; paused = false; }
		public void Pause() { paused = true; }
	}

	/// <summary>Keeps its flags and settings; it emits no particles.</summary>
	public class ParticleSystem : Component {
		public struct Particle {
			public Color32 color { get; set; }
		}
		bool playing;
		public bool enableEmission = true;
		public bool loop = true;
		public Color startColor = Color.white;
		public float startSize = 1;
		public float startLifetime = 5;
		public int particleCount => 0;
		public bool isPaused { get; private set; }
		public void Play() { playing = true; isPaused = false; }
		public void Play(bool withChildren) => Play();
		public void Stop() { playing = false; }
		public bool IsAlive() => playing && loop;
		public bool IsAlive(bool withChildren) => IsAlive();
		public int GetParticles(Particle[] particles) => 0;
		public void SetParticles(Particle[] particles, int size) { }
	}

	// ------------------------------------------------------------------ PNG (for EncodeToPNG)

	static class Png {
		internal static byte[] Encode(int w, int h, Color[] pixels) {
			var raw = new System.IO.MemoryStream();
			for (int y = h - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = pixels[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new System.IO.MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new List<byte>();
			ihdr.AddRange(BE(w)); ihdr.AddRange(BE(h)); ihdr.AddRange(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		static void Chunk(System.IO.Stream s, string type, byte[] data) {
			s.Write(BE(data.Length));
			byte[] td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(td);
			s.Write(BE((int)Crc(td)));
		}
		static readonly uint[] table = Enumerable.Range(0, 256).Select(n => {
			uint c = (uint)n;
			for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			return c;
		}).ToArray();
		static uint Crc(byte[] data) {
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) c = table[(c ^ b) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}
	}
}

namespace UnityEngine {
	/// <summary>Copies one render target to another; there are no pixels to move here.</summary>
	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}

// Stand-in for the Unity engine's serializer, as far as the stand-in needs it: empty defaults for
// serialized collection and class fields, field copies for Instantiate, and settings read from JSON
// into a ScriptableObject or component (object references in the JSON are resource paths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public static class Serialization {
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Takes public and [SerializeField] instance fields of any type, so a dictionary or
		/// interface field is included, where Unity skips types it cannot serialize.
		/// </summary>
		static IEnumerable<FieldInfo> SerializedFields(Type t) {
			for (Type x = t; x != null && x != typeof(Object) && x != typeof(object); x = x.BaseType) {
				foreach (FieldInfo f in x.GetFields(All | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		static bool IsSerializableClass(Type t) =>
			t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
			&& t.IsSerializable && t.GetConstructor(All, null, Type.EmptyTypes, null) != null;

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		/// <summary>As Unity does when it makes an object: serialized arrays, lists and [Serializable] class fields start empty, not null.</summary>
		public static void InitDefaults(object o, int depth = 0) {
			// Stops below Unity's nesting limit of ten levels, so [Serializable] class fields
			// nested deeper than this stay null.
			if (depth > 6) return;
			foreach (FieldInfo f in SerializedFields(o.GetType())) {
				if (f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
				else if (IsSerializableClass(t) && t != o.GetType()) {
					object v = Activator.CreateInstance(t, true);
					InitDefaults(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}

		/// <summary>Copies serialized fields; references into the cloned tree point at the clones.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
			switch (v) {
				case null: return null;
				case Object u: return map != null && map.TryGetValue(u, out Object m) ? m : u;
				case string _: return v;
				case Array a when a.Rank == 1: {
					Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					return copy;
				}
			}
			Type t = v.GetType();
			if (IsList(t)) {
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map, depth + 1));
				return copy;
			}
			if (IsSerializableClass(t) && depth < 8) {
				object copy = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			// Any other reference value, such as a dictionary, is returned as is, so original and
			// clone share one instance; Unity does not serialize such a field, and its clone keeps
			// its own initial value.
			return v;
		}

		/// <summary>Fills the serialized fields named in the JSON object; others keep their values.</summary>
		public static void FromJson(string json, object target) {
			using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			Fill(doc.RootElement, target);
		}

		static void Fill(JsonElement e, object target) {
			var fields = SerializedFields(target.GetType()).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First());
			foreach (JsonProperty p in e.EnumerateObject()) {
				if (!fields.TryGetValue(p.Name, out FieldInfo f)) {
					if (p.Name != "name") Debug.LogWarning(target.GetType().Name + " has no serialized field '" + p.Name + "'");
					else if (target is Object o) o.name = p.Value.GetString();
					continue;
				}
				f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
			}
		}

		static object Read(JsonElement e, Type t, object existing) {
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.GetString();
			if (t == typeof(bool)) return e.GetBoolean();
			if (t == typeof(int)) return e.GetInt32();
			if (t == typeof(long)) return e.GetInt64();
			if (t == typeof(float)) return e.GetSingle();
			if (t == typeof(double)) return e.GetDouble();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
			if (typeof(Object).IsAssignableFrom(t)) {
				Object r = Resources.Load(e.GetString(), t);
				if (r == null) Debug.LogWarning("resource '" + e.GetString() + "' (" + t.Name + ") not found");
				return r;
			}
			if (t.IsArray) {
				Type et = t.GetElementType();
				JsonElement[] items = e.EnumerateArray().ToArray();
				Array a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Read(items[i], et, null), i);
				return a;
			}
			if (IsList(t)) {
				var l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in e.EnumerateArray()) l.Add(Read(item, t.GetGenericArguments()[0], null));
				return l;
			}
			if (t == typeof(Vector2)) { float[] v = Floats(e); return new Vector2(v[0], v[1]); }
			if (t == typeof(Vector3)) { float[] v = Floats(e); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); }
			if (t == typeof(Color)) { float[] v = Floats(e); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1); }
			if (t == typeof(AnimationCurve)) return new AnimationCurve(e.EnumerateArray().Select(k => { float[] v = Floats(k); return new Keyframe(v[0], v[1]); }).ToArray());
			// As Unity's serializer, a class without a parameterless constructor is made without one.
			object o = existing ?? (t.GetConstructor(All, null, Type.EmptyTypes, null) != null || t.IsValueType
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
			if (existing == null && !t.IsValueType) InitDefaults(o);
			Fill(e, o);
			return o;
		}

		static float[] Floats(JsonElement e) => e.ValueKind == JsonValueKind.Array
			? e.EnumerateArray().Select(x => x.GetSingle()).ToArray()
			: new[] { "x", "y", "z", "w" }.Concat(new[] { "r", "g", "b", "a" })
				.Where(k => e.TryGetProperty(k, out _)).Select(k => e.GetProperty(k).GetSingle()).ToArray();
	}

	/// <summary>Blank art and sound: what a load of a sprite, texture, material or clip returns.</summary>
	public static class Placeholders {
		internal static bool IsArt(Type t) =>
			typeof(Texture).IsAssignableFrom(t) || typeof(Sprite).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t)
			|| typeof(Material).IsAssignableFrom(t) || typeof(Mesh).IsAssignableFrom(t) || typeof(Shader).IsAssignableFrom(t)
			|| typeof(RuntimeAnimatorController).IsAssignableFrom(t) || typeof(Font).IsAssignableFrom(t);

		public static Object Make(Type t, string path) {
			Object o;
			if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			else if (t == typeof(Texture) || t == typeof(Texture2D)) o = new Texture2D(4, 4);
			else if (t == typeof(Material)) o = new Material((Shader)null);
			else if (t == typeof(AudioClip)) o = AudioClip.Create(path, 44100, 1, 44100, false);
			else o = (Object)Activator.CreateInstance(t, true);
			o.name = System.IO.Path.GetFileName(path ?? "");
			return o;
		}
	}
}

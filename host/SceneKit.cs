// Helpers the host uses to build a scene's objects: named objects, components with their plain
// engine references filled, buttons wired to the handler they name, and prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SceneKit {
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>A named object, under the parent when one is given.</summary>
	public static GameObject Obj(string name, GameObject parent = null, params Type[] components) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static GameObject Child(this GameObject parent, string name, params Type[] components) => Obj(name, parent, components);

	public static T Get<T>(this GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

	/// <summary>
	/// Adds the component and gives every serialized engine reference it leaves empty (GameObject,
	/// Text, Animator, ...) a child object of the field's name carrying that component, as the
	/// scene's own objects would. References to the project's own classes are left to the caller.
	/// </summary>
	public static T Add<T>(this GameObject go) where T : Component {
		T c = go.AddComponent<T>();
		Fill(c);
		return c;
	}

	public static void Fill(object c) {
		var host = (c as Component)?.gameObject;
		for (Type t = c.GetType(); t != null && t.Assembly.GetName().Name == "Game"; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly)) {
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsStatic || f.IsInitOnly) continue;
				if (f.GetValue(c) is UnityEngine.Object o && o) continue;
				Type ft = f.FieldType;
				if (ft == typeof(GameObject)) f.SetValue(c, host.Child(f.Name));
				else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly.GetName().Name != "Game" && !ft.IsAbstract) {
					f.SetValue(c, ft == typeof(Transform) ? host.Child(f.Name).transform : host.Child(f.Name, ft).GetComponent(ft));
				}
			}
		}
	}

	/// <summary>Sets a field by name, public or not.</summary>
	public static void Set(object target, string field, object value) {
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}

	public static Text Label(this GameObject parent, string name, string text = "") {
		Text t = parent.Child(name).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>A button whose onClick calls the handler, as the scene's persistent listener does.</summary>
	public static Button Button(this GameObject parent, string name, UnityAction onClick) {
		Button b = parent.Child(name, typeof(Image)).AddComponent<Button>();
		b.onClick.AddListener(onClick);
		return b;
	}

	/// <summary>An asset object outside the scene, registered under a resource path.</summary>
	public static GameObject Prefab(string path, params Type[] components) {
		GameObject go = EngineLoop.Prefab(System.IO.Path.GetFileName(path));
		foreach (Type t in components) go.AddComponent(t);
		Resources.Register(path, go);
		return go;
	}

	public static T Settings<T>(string name) where T : ScriptableObject {
		T s = Resources.Load<T>(name);
		if (s == null) throw new InvalidOperationException("missing settings " + name);
		return s;
	}

	/// <summary>Every active object named so, depth first.</summary>
	public static GameObject Find(string name) {
		foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject)) {
			if (root.name == name) return root;
			GameObject found = root.FindChildByName(name);
			if (found != null) return found;
		}
		return null;
	}
}

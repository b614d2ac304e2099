/*
 * Extension and static helpers for Unity GameObjects: hierarchy lookup by name, instantiation that
 * strips the clone suffix, transform copying, collider setup over whole hierarchies, and tagging
 * objects so they can be found again by instance ID. Child searches walk the hierarchy
 * depth-first, visiting a parent before its children. Every Instantiate overload builds on the
 * single-argument one, so each clone gets its prefab's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Tag assigned by HasDependency and searched for by FindDependency.
	/// </summary>
	const String HAS_DEPENDENCY_TAG = "HasDependency";

	public static T RandomElement<T>( this T[] array )
	{
		// Index is round(random * (Length - 1)), so with 3 elements a random value of 0.6 gives
		// 1.2, which rounds to index 1; the array must not be empty.
		return array[ (int)Mathf.Round( UnityEngine.Random.value * ( array.Length - 1 ) ) ];
	}

	public static GameObject Parent( this MonoBehaviour m )
	{
		return m.gameObject.Parent();
	}

	public static GameObject Parent( this GameObject g )
	{
		// Needs a parent; a root object has none.
		return g.transform.parent.gameObject;
	}

	public static GameObject GetRoot( this GameObject g )
	{
		if (g.transform.parent == null)
		{
			return g;
		}

		// Climbs one parent per call until it reaches an object without one.
		return GetRoot( g.transform.parent.gameObject );
	}

	public static GameObject FindByName( string name )
	{
		return GameObject.Find( name );
	}

	public static GameObject[] FindAllThatStartWith( string prefix )
	{
		List<GameObject> list = new List<GameObject>( );

		// FindObjectsOfType returns only active objects, so inactive ones never match.
		GameObject[] gos = GameObject.FindObjectsOfType( typeof( GameObject ) ) as GameObject[];

		foreach ( GameObject go in gos )
		{
			if ( go.name.StartsWith( prefix ) )
			{
				list.Add( go );
			}
		}

		return list.ToArray( );
	}

	public static GameObject FindRootByName( string name )
	{
		// A leading slash makes GameObject.Find match only root-level objects.
		return GameObject.Find( "/" + name );
	}

	public static GameObject FindChildByName( this GameObject g, string partName )
	{
		if ( g == null )
		{
			return null;
		}

		// Each child's whole subtree is searched before the next sibling, so the first match in
		// that order wins even if a shallower one comes later.
		for ( int i = 0; i < g.transform.childCount; i++ )
		{
			GameObject go = g.transform.GetChild( i ).gameObject;

			if ( go.name == partName )
			{
				return go;
			}

			GameObject found = go.FindChildByName( partName );

			if ( found != null )
			{
				return found;
			}
		}

		return null;
	}

	public static void ResetTransform( this GameObject g )
	{
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localScale = Vector3.one;
	}

	public static void RemoveChild( this GameObject g, String partName )
	{
		var child = g.FindChildByName( partName );
		if ( child != null )
		{
			// Destroy is deferred and meant for play mode; in the editor, DestroyImmediate removes
			// the child at once.
			if ( Application.isPlaying )
			{
				GameObject.Destroy( child );
			}
			else
			{
				GameObject.DestroyImmediate( child );
			}
		}
	}

	public static GameObject FindImmediateChildByName( this GameObject g, string partName )
	{
		for ( int i = 0; i < g.transform.childCount; i++ )
		{
			GameObject go = g.transform.GetChild( i ).gameObject;

			if ( go.name == partName )
			{
				return go;
			}
		}

		return null;
	}

	public static String HierachyPathName( this GameObject g )
	{
		Transform t = g.transform;

		String path = t.name;

		// Climbs to the root, prepending each ancestor's name, e.g. "Root/Panel/Button".
		while ( t != g.transform.root )
		{
			t = t.parent;

			path = t.name + "/" + path;
		}

		return path;
	}

	public static int HasDependency( this GameObject g )
	{
		// Tags the object so FindDependency can find it again from the returned instance ID; the
		// tag must be defined in the project.
		g.tag = HAS_DEPENDENCY_TAG;

		return g.GetInstanceID( );
	}

	public static T Instantiate<T>( UnityEngine.Object prefab ) where T : Component
	{
		GameObject go = Instantiate( prefab );

		return go.GetComponent<T>();
	}


	public static GameObject Instantiate( UnityEngine.Object prefab, Transform parent )
	{
		GameObject go = Instantiate( prefab );

		// Assigning transform.parent keeps the world position.
		go.transform.parent = parent;

		return go;
	}

	public static GameObject Instantiate( UnityEngine.Object prefab, Vector3 pos )
	{
		GameObject go = Instantiate( prefab );

		go.transform.position = pos;

		return go;
	}

	public static GameObject Instantiate( UnityEngine.Object prefab, Vector3 pos, Quaternion rot )
	{
		GameObject go = Instantiate( prefab );

		go.transform.position = pos;
		go.transform.rotation = rot;

		return go;
	}

	public static GameObject Instantiate( UnityEngine.Object prefab, Vector3 pos, Transform parent )
	{
		GameObject go = Instantiate( prefab, pos );

		// SetParent with true keeps the world position set just before.
		go.transform.SetParent( parent, true );

		return go;
	}

	public static GameObject Instantiate( UnityEngine.Object prefab, Vector3 pos, Quaternion rot, Transform parent )
	{
		GameObject go = Instantiate( prefab, pos, rot );

		go.transform.parent = parent;

		return go;
	}

	public static GameObject Instantiate( UnityEngine.Object prefab )
	{
		GameObject go = GameObject.Instantiate( prefab ) as GameObject;

		// Unity appends "(Clone)" (7 characters) to instantiated names, and cutting them restores
		// the prefab's name; the prefab must be a GameObject, or the cast yields null.
		go.name = go.name.Substring( 0, go.name.Length - 7 ); // Instantiated, remove (Clone) from name

		return go;
	}

	public static T Instantiate<T>( UnityEngine.Object prefab, Transform parent ) where T : Component
	{
		T obj = Instantiate<T>( prefab );

		obj.transform.parent = parent;

		return obj;
	}

	public static T Instantiate<T>( UnityEngine.Object prefab, Vector3 pos, Transform parent ) where T : Component
	{
		T obj = Instantiate<T>( prefab, pos );

		obj.transform.parent = parent;

		return obj;
	}

	public static T Instantiate<T>( UnityEngine.Object prefab, Vector3 pos ) where T : Component
	{
		GameObject go = Instantiate( prefab );

		go.transform.position = pos;

		return go.GetComponent<T>( );
	}


	public static GameObject FindDependency( int instanceID )
	{
		// Only tagged objects are searched, and FindGameObjectsWithTag returns active ones only.
		GameObject[] gos = GameObject.FindGameObjectsWithTag( HAS_DEPENDENCY_TAG );

		foreach ( GameObject go in gos )
		{
			if ( go.GetInstanceID( ) == instanceID )
			{
				return go;
			}
		}

		return null;
	}

	public static void Destroy( this GameObject g )
	{
		GameObject.Destroy( g );
	}

	public static void CopyTransform( this GameObject g, Transform other )
	{
		// Reparenting first makes the copied localScale relative to the same parent as other's.
		g.transform.parent = other.parent;
		g.transform.position = other.position;
		g.transform.rotation = other.rotation;
		g.transform.localScale = other.localScale;
	}

	public static void LocateAt( this GameObject g, Transform other )
	{
		g.transform.position = other.position;
		g.transform.rotation = other.rotation;
		// Scale is copied as local scale, so it matches visually only when both parents have the
		// same scale.
		g.transform.localScale = other.localScale;
	}

	public static void CopyTransform( this GameObject g, GameObject other )
	{
		g.CopyTransform( other.transform );
	}

	public static void LocateAt( this GameObject g, GameObject other )
	{
		g.LocateAt( other.transform );
	}

	public static bool HasMesh( this GameObject g )
	{
		return g.GetComponent<MeshFilter>( ) != null || g.GetComponent<MeshRenderer>( ) != null || g.GetComponent<SkinnedMeshRenderer>( ) != null;
	}

	public static void AddMeshColliders( this GameObject g, bool bConvex )
	{
		// Each object with a mesh gets a collider and a kinematic Rigidbody, so it can be hit
		// without physics moving it; children are handled recursively.
		if ( g.HasMesh( ) )
		{
			MeshCollider col = g.AddComponent<MeshCollider>( );
			col.convex = bConvex;

			Rigidbody rigid = g.AddComponent<Rigidbody>( );
			rigid.isKinematic = true;
		}

		for ( int i = 0; i < g.transform.childCount; i++ )
		{
			GameObject go = g.transform.GetChild( i ).gameObject;

			go.AddMeshColliders( bConvex );
		}
	}

	public static void AddBoxColliders( this GameObject g )
	{
		if ( g.HasMesh( ) )
		{
			g.AddComponent<BoxCollider>( );
			Rigidbody rigid = g.AddComponent<Rigidbody>( );
			rigid.isKinematic = true;
		}

		for ( int i = 0; i < g.transform.childCount; i++ )
		{
			GameObject go = g.transform.GetChild( i ).gameObject;

			go.AddBoxColliders( );
		}
	}

	public static void StealNonMeshColliders( this GameObject g, GameObject other )
	{
		// Matches other's children to g's children by position first, then by name; matched pairs
		// recurse, and unmatched children carrying a non-mesh collider are moved under g.
		List<GameObject> steal = new List<GameObject>( );

		for ( int i = 0; i < other.transform.childCount; i++ )
		{
			GameObject child = other.transform.GetChild( i ).gameObject;
			GameObject target = null;

			//Try to copy directly
			if ( g.transform.childCount > i )
			{
				target = g.transform.GetChild( i ).gameObject;

				if ( target.name != child.name )
				{
					target = null; //Not exactly
				}
			}

			//Iterate over all childs
			if ( target == null )
			{
				target = g.FindImmediateChildByName( child.name );
			}

			if ( target != null )
			{
				target.StealNonMeshColliders( child );
			}
			else if ( child.GetComponent<Collider>( ) != null && child.GetComponent<Collider>( ).GetType( ) != typeof( MeshCollider ) )
			{
				//Just use it
				steal.Add( child );
			}
		}

		// Reparenting waits until after the loop because moving a child out of other would shift
		// the indices still being read.
		foreach ( GameObject go in steal )
		{
			go.transform.parent = g.transform;
		}
	}

	/// <summary>
	/// Filters all descendants, not only direct children, by name prefix.
	/// </summary>
	public static GameObject[] FindChildrenByNameStart( this GameObject me, string nameStart )
	{
		GameObject[] children = me.FindChildren( );

		List<GameObject> list = new List<GameObject>( );

		foreach ( GameObject child in children )
		{
			var name = child.name;

			if ( name.StartsWith( nameStart ) )
			{
				list.Add( child );
			}
		}

		return list.ToArray( );
	}

	public static GameObject[] FindChildrenByPartialName( this GameObject me, string namePart )
	{
		GameObject[] children = me.FindChildren( );

		List<GameObject> list = new List<GameObject>( );

		foreach ( GameObject child in children )
		{
			var name = child.name;

			if ( name.Contains( namePart ) )
			{
				list.Add( child );
			}
		}

		return list.ToArray( );
	}

	public static GameObject[] FindChildren( this GameObject g )
	{
		List<GameObject> list = new List<GameObject>( );

		// Pre-order depth-first: each child is followed by all of its descendants.
		for ( int i = 0; i < g.transform.childCount; i++ )
		{
			GameObject go = g.transform.GetChild( i ).gameObject;

			list.Add( go );

			list.AddRange( go.FindChildren( ) );
		}

		return list.ToArray( );
	}

}

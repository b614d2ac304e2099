/*
 * Maps names to prefab arrays. The serialized m_Reference pairs are copied into a dictionary on
 * first access, and that cached dictionary is returned from then on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabMapping : ScriptableObject {

	public NamePrefabPair[] m_Reference = new NamePrefabPair[0];
	private Dictionary<string, GameObject[]> _Dictionary;

	public Dictionary<string, GameObject[]> Dictionary {
		get {
			if(_Dictionary == null) {
				_Dictionary = new Dictionary<string, GameObject[]>();
				foreach(NamePrefabPair pair in m_Reference)
					_Dictionary.Add(pair.name, pair.prefab);
			}
			return _Dictionary;
		}
	}

	[System.Serializable]
	public class NamePrefabPair {
		public string name;
		public GameObject[] prefab;
	}
}

/*
 * Picks a random key from a dictionary's key collection by copying every key into a new array and
 * indexing it with System.Random; an empty collection throws.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class DictionaryKeyCollectionExtensions {
	
	
	public static TKey RandomElement<TKey,TValue>(this Dictionary<TKey,TValue>.KeyCollection source) {
		if(source.Count == 0) {
			throw new IndexOutOfRangeException("The given KeyCollection is empty!");
		} else {
			int randomIndex = new System.Random().Next(0, source.Count);
			
			TKey[] keys = new TKey[source.Count];
			
			source.CopyTo(keys,0);
			
			return keys[randomIndex];
		}
	}
	
}

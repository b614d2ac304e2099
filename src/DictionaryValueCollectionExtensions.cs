/*
 * Picks a random value from a dictionary's value collection by copying the values into an array
 * and indexing it with UnityEngine.Random; an empty collection throws.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class DictionaryValueCollectionExtensions {
	public static TValue RandomElement<TKey,TValue>(this Dictionary<TKey,TValue>.ValueCollection source) {
		if(source.Count == 0) {
			throw new IndexOutOfRangeException("The given ValueCollection is empty!");
		} else {
			int randomIndex = (int) (UnityEngine.Random.value * source.Count);
			
			TValue[] values = new TValue[source.Count];
			
			source.CopyTo(values,0);
			
			return values[randomIndex];
		}
	}
	
}

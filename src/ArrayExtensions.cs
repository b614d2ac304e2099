/*
 * Extension methods that give arrays list-style helpers: random pick, indexed or plain iteration,
 * first or last match, insert and remove, filtering, reduction, membership and joining. insertAt
 * and remove never write to the source array; they build and return a new array one element longer
 * or shorter. filter and filterOutNullElements go through a List copy made by asList and turn the
 * result back into an array.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class ArrayExtensions {
	public static T anyElement<T>(this T[] source) where T:class {
		// The integer overload of Random.Range excludes its upper bound, so every index from 0 to
		// Length-1 can be picked.
		var ndx = UnityEngine.Random.Range(0, source.Length);
		return source[ndx];
	}

	public static void forEach<T>(this T[] source, Action<T> callback) {
		foreach (T elem in source) {
			callback(elem);
		}
	}

	public static void forEach<T>(this T[] source, Action<T,int> callback) {
		for (int ndx = 0; ndx < source.Length; ndx++) {
			callback(source[ndx], ndx);
		}
	}

	public static T first<T>(this T[] source, Func<T,bool> callback) where T:class {
		foreach (T elem in source) {
			if (callback(elem)) {
				return elem;
			}
		}
		// Returns null when nothing matches, which is why T is constrained to class.
		return null;
	}

	public static T last<T>(this T[] source, Func<T,bool> callback) where T:class {
		// Scans from the end, so the match nearest the end wins.
		for (int i = source.Length-1; i >= 0; i--) {
			if (callback(source[i])) {
				return source[i];
			}
		}
		return null;
	}
	
	public static T last<T>(this T[] source) where T : class {
		if (source.Length<=0) {
			throw new ApplicationException("called last() on an empty array.");
		}
		return source[source.Length - 1];
	}

	/// <summary>
	/// Example: ["a","b"] with index 1 and "x" writes "x" just before source[1], giving
	/// ["a","x","b"]; an index equal to Length appends after the loop.
	/// </summary>
	public static T[] insertAt<T>(this T[] source, int index, T item) where T:class {
		var result = new T[source.Length+1];
		int target = 0;

		for (int i = 0; i < source.Length; i++) {
			if (i == index) {
				result[target++] = item;
			}

			result[target++] = source[i];
		}

		if (index == source.Length) {
			result[target++] = item;
		}

		return result;
	}

	public static T[] remove<T>(this T[] source, int index) where T:class {
		var result = new T[source.Length-1];
		int target = 0;
		
		for (int i = 0; i < source.Length; i++) {
			if (i==index) {
				continue;
			}

			// target falls one behind i after the skipped index, so later elements shift down one
			// slot.
			result[target++] = source[i];
		}

		return result;
	}

	public static List<T> asList<T>(this T[] source) where T:class {
		return new List<T>(source);
	}

	public static T[] filter<T>(this T[] source, Func<T,bool> filterFunction) where T:class {
		return source.asList().filter(filterFunction).ToArray();
	}

	public static T[] filterOutNullElements<T>(this T[] source) where T : class {
		return source.asList().filter(elem => elem!=null).ToArray();
	}

	public static TReduced reduce<T,TReduced>(this T[] source, Func<TReduced,T,TReduced> callback, TReduced initial) where T:class {
		source.forEach(item => {
			// The lambda reassigns the captured initial parameter, so it carries the running value
			// and ends as the result.
			initial = callback(initial, item);
		});
		return initial;
	}

	public static bool contains<T>(this T[] source, T element) {
		foreach (var entry in source) {
			if (entry.Equals(element)) {
				return true;
			}
		}
		return false;
	}

	public static string join<T>(this T[] source) {
		string res = string.Empty;
		// Elements are concatenated with no separator, e.g. [1,2,3] gives "123".
		source.forEach(elem => res += elem.ToString());
		return res;
	}
}

/*
 * Adds list helpers as extension methods: map, filter and asSet build new lists, while forEach and
 * sort work on the source list itself.
 */
using System;
using System.Collections.Generic;

public static class ListExtensions {
	public delegate void ForEachDelegate<T>(T element);
	
	public static List<T> forEach<T>(this List<T> source, ListExtensions.ForEachDelegate<T> callback) {
        foreach (T element in source) {
            callback(element);
        }
        return source;
	}

	/// <summary>
	/// Sorts source in place but returns a copy taken before sorting, so the caller's list ends up
	/// ordered while the returned list keeps the old order.
	/// </summary>
	public static List<T> sort<T>(this List<T> source, Comparison<T> comparison) {
		List<T> unsortedList = new List<T>(source);

		source.Sort(comparison);

		return unsortedList;
	}

	/// <summary>
	/// Appends each element's string form and puts the separator only between elements; for example
	/// [1, 2, 3] with ", " gives "1, 2, 3", and an empty list gives an empty string.
	/// </summary>
	public static string join<T>(this List<T> source, string stringBetween) {
		string combinedString = string.Empty;
		for(int i = 0; i < source.Count; i++) {
			combinedString += source[i];

			if((i + 1) != source.Count) {
				combinedString += stringBetween;
			}
		}
		return combinedString;
	}

	public static List<TOut> map<TIn, TOut>(this List<TIn> source, Func<TIn, TOut> callback)
	{
		List<TOut> result = new List<TOut>();
		foreach (TIn element in source) {
			result.Add(callback(element));
		}
		return result;
	}

	public static List<T> filter<T>(this List<T> source, Func<T, bool> callback)
	{
		List<T> result = new List<T>();
		foreach (var element in source) {
			if (callback(element)) {
				result.Add(element);
			}
		}
		return result;
	}

	/// <summary>
	/// The predicate also receives the element's index in source.
	/// </summary>
	public static List<T> filter<T>(this List<T> source, Func<T, int, bool> callback)
	{
		List<T> result = new List<T>();
		for (int i = 0; i < source.Count; i ++) {
			if (callback(source[i], i)) {
				result.Add(source[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// Keeps the first occurrence of each element in its original order, and uses List.Contains, so
	/// the time grows with the square of the length.
	/// </summary>
	public static List<T> asSet<T>(this List<T> source) {
		List<T> result = new List<T>();
		foreach (T element in source) {
			if(!result.Contains(element)) {
				result.Add(element);
			}
		}
		return result;
	}
}

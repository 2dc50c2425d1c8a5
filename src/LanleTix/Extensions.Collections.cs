using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace LanleTix
{
	public static partial class Extensions
	{
		/// <summary>
		/// A random valid index of the list, or -1 for an empty list.
		/// </summary>
		public static int RandomIndex<T>(this IReadOnlyList<T> list)
		{
			if (list == null || list.Count == 0)
			{
				return -1;
			}

			return UnityEngine.Random.Range(0, list.Count);
		}

		/// <summary>
		/// A random element among those that match, or the default value when none does.
		/// </summary>
		public static T RandomElement<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
		{
			var matching = new List<T>();
			foreach (T item in collection)
			{
				if (predicate(item))
				{
					matching.Add(item);
				}
			}

			return matching.RandomElement();
		}

		/// <summary>
		/// Adds the value to the one stored under the key. Returns true when the key was not
		/// there before and has been added.
		/// </summary>
		public static bool AddFloat<TKey>(this Dictionary<TKey, float> dictionary, TKey key, float value)
		{
			if (dictionary.TryGetValue(key, out float current))
			{
				dictionary[key] = current + value;
				return false;
			}

			dictionary.Add(key, value);
			return true;
		}

		/// <summary>
		/// Inserts the item into a list already sorted by the comparison, after any equal items.
		/// </summary>
		public static void SortedInsert<T>(this List<T> list, T item, Comparison<T> comparison)
		{
			int index = list.Count;
			for (int i = 0; i < list.Count; i++)
			{
				if (comparison(item, list[i]) < 0)
				{
					index = i;
					break;
				}
			}

			list.Insert(index, item);
		}

		/// <summary>
		/// Moves the scrollbar to the bottom end of its content.
		/// </summary>
		public static void ScrollToBottom(this Scrollbar scrollbar)
		{
			scrollbar.value = scrollbar.direction == Scrollbar.Direction.TopToBottom ? 1f : 0f;
		}
	}
}

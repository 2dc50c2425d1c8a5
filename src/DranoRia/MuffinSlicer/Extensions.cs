/*
 * Adds extension methods that sum and average sequences of Vector3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DranoRia.MuffinSlicer
{
	public static class Extensions 
	{
		public static Vector3 Sum(this IEnumerable<Vector3> set)
		{
			Vector3 result = Vector3.zero;
			foreach (Vector3 v in set)
				result += v;
			return result;
		}
		
		public static Vector3 Average(this ICollection<Vector3> set)
		{
			// Dividing by the count means an empty set gives NaN components.
			return set.Sum() / set.Count;
		}
	}
}

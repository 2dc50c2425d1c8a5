/*
 * Extension form of the equality filter: it lazily yields each input whose extracted value equals
 * filterValue, or for which the optional predicate returns true.
 */
using System;
using System.Collections.Generic;

public static class FilterSearchUtils
{
	public static IEnumerable<T> Filter<T, V>(this IEnumerable<T> inputCollection, V filterValue, Func<T, V> valueToCompare, Predicate<T> ignoreFilterPredicate = null) where V : struct, IEquatable<V>
	{
		foreach (T input in inputCollection)
		{
			if (!filterValue.Equals(valueToCompare(input)))
			{
				bool? isIgnored = ignoreFilterPredicate?.Invoke(input);
				if (!(isIgnored ?? false))
				{
					continue;
				}
			}
			yield return input;
		}
	}
}

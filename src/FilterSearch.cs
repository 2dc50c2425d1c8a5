/*
 * Generic equality filter that lazily yields elements whose extracted value equals SearchValue, or
 * that the optional predicate returns true for. SearchValue is read per element during enumeration
 * and is default(V) until set.
 */
using System;
using System.Collections.Generic;

public class FilterSearch<T, V> where V : struct, IEquatable<V>
{
	public V SearchValue { get; private set; }

	public void SetSearchFilter(V searchFilter)
	{
		SearchValue = searchFilter;
	}

	public IEnumerable<T> FilterContent(IEnumerable<T> content, Func<T, V> valueToCompare, Predicate<T> ignoreFilterPredicate = null)
	{
		foreach (T element in content)
		{
			if (!SearchValue.Equals(valueToCompare(element)))
			{
				bool? isIgnored = ignoreFilterPredicate?.Invoke(element);
				if (!(isIgnored ?? false))
				{
					continue;
				}
			}
			yield return element;
		}
	}
}

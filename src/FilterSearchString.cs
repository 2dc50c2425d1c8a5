/*
 * Splits a search filter into whitespace-separated terms and lazily yields elements whose text
 * contains every term, optionally ignoring case. The terms are read when enumeration begins, not
 * when FilterContent is called.
 */
using System;
using System.Collections.Generic;

public class FilterSearchString<T>
{
	public string SearchFilter { get; private set; }

	private string[] SearchStrings { get; set; } = new string[0];

	public FilterSearchString(string searchFilter)
	{
		SetSearchFilter(searchFilter);
	}

	public void SetSearchFilter(string searchFilter)
	{
		SearchFilter = searchFilter ?? string.Empty;
		// A null separator array splits on whitespace, and empty entries are dropped, so "  Red
		// apple " gives ["Red","apple"]. A blank or null filter gives no terms, which lets every
		// element pass.
		SearchStrings = SearchFilter.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
	}

	public string[] SearchStringsToLowerCase()
	{
		string[] lowered = new string[SearchStrings.Length];
		for (int i = 0; i < SearchStrings.Length; i++)
		{
			lowered[i] = SearchStrings[i].ToLowerInvariant();
		}
		return lowered;
	}

	public IEnumerable<T> FilterContent(IEnumerable<T> content, Func<T, string> valueToCompare, bool ignoreCase = true, Predicate<T> ignoreFilterPredicate = null)
	{
		string[] searchStrings;
		if (ignoreCase)
		{
			searchStrings = SearchStringsToLowerCase();
		}
		else
		{
			searchStrings = SearchStrings;
		}
		foreach (T element in content)
		{
			bool canShow = true;
			string compareValue = valueToCompare(element);
			if (ignoreCase)
			{
				// Both sides are lowercased with the invariant culture, so the term "red" matches
				// "Big RED apple" when ignoreCase is true.
				compareValue = compareValue.ToLowerInvariant();
			}
			foreach (string text in searchStrings)
			{
				if (!compareValue.Contains(text))
				{
					canShow = false;
					break;
				}
			}
			if (!canShow)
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

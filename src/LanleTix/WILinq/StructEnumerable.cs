/*
 * Wraps an IReadOnlyList so that foreach and a few LINQ-style queries run over it by index. The
 * extension methods build the wrapper. The public GetEnumerator hands back the struct Enumerator
 * directly, while the interface versions return it as IEnumerator<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanleTix.WILinq
{
	/// <summary>
	/// Walks a list by index without boxing an enumerator. The query methods take a state argument
	/// so that static lambdas can be used and nothing is captured.
	/// </summary>
	public readonly struct StructEnumerable<T> : IEnumerable<T>
	{
		private readonly IReadOnlyList<T> list;

		public StructEnumerable(IReadOnlyList<T> list)
		{
			this.list = list;
		}

		/// <summary>
		/// A null list counts as empty, so every query loop below runs zero times on it: All
		/// returns true, Any false, FirstOrDefault default and Sum 0.
		/// </summary>
		public int Count => list == null ? 0 : list.Count;

		public Enumerator GetEnumerator()
		{
			return new Enumerator(list);
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool All<TState>(Func<T, TState, bool> predicate, TState state)
		{
			for (int i = 0; i < Count; i++)
			{
				if (!predicate(list[i], state))
				{
					return false;
				}
			}
			return true;
		}

		public bool Any<TState>(Func<T, TState, bool> predicate, TState state)
		{
			for (int i = 0; i < Count; i++)
			{
				if (predicate(list[i], state))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first match in list order; a matching element equal to default cannot be
		/// told apart from no match.
		/// </summary>
		public T FirstOrDefault<TState>(Func<T, TState, bool> predicate, TState state)
		{
			for (int i = 0; i < Count; i++)
			{
				if (predicate(list[i], state))
				{
					return list[i];
				}
			}
			return default;
		}

		public int Sum(Func<T, int> selector)
		{
			int sum = 0;
			for (int i = 0; i < Count; i++)
			{
				sum += selector(list[i]);
			}
			return sum;
		}

		public struct Enumerator : IEnumerator<T>
		{
			private readonly IReadOnlyList<T> list;
			private int index;

			public Enumerator(IReadOnlyList<T> list)
			{
				this.list = list;
				// Starts before the first element, so the first MoveNext moves to index 0; Reset
				// comes back here.
				index = -1;
			}

			public T Current => list[index];

			object IEnumerator.Current => Current;

			public bool MoveNext()
			{
				index++;
				return list != null && index < list.Count;
			}

			public void Reset()
			{
				index = -1;
			}

			public void Dispose()
			{
			}
		}
	}

	public static class StructEnumerableExtensions
	{
		public static StructEnumerable<T> ToStructEnumerator<T>(this IReadOnlyList<T> list)
		{
			return new StructEnumerable<T>(list);
		}

		public static StructEnumerable<T> ToStructEnumerator<T>(this List<T> list)
		{
			return new StructEnumerable<T>(list);
		}
	}
}

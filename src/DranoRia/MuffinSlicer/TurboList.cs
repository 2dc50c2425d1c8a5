/*
 * Provides a growable array buffer whose Count marks how many leading slots are in use, plus a
 * running average of vectors. TurboList exposes its backing array directly. It only grows, either
 * on request or when appended arrays overflow it.
 */
using System;
using UnityEngine;

namespace DranoRia.MuffinSlicer
{
	public class TurboList<T> 
	{
		private T[] content;

		/// <summary>
		/// Length of content; only ever increases.
		/// </summary>
		private int capacity;

		/// <summary>
		/// Number of leading slots in use; it is also the index where AddArray writes next.
		/// </summary>
		private int nextFigure;

		public int Count { get => nextFigure; set => nextFigure = value; }

		public T [] array 
		{ 
			get
			{
				return content;
			}
		}

		public T [] ToArray() 
		{
			T[] result = new T[nextFigure];
			// Copies only the used prefix, so the result's length equals Count, not the capacity.
			Array.Copy(content, result, nextFigure);
			return result;
		}

		public void Clear() 
		{
			// Only resets the count; the old elements remain in the backing array.
			Count = 0;
		}

		public TurboList(T [] copySource) 
		{
			capacity = copySource.Length;
			content = new T[copySource.Length];
			Array.Copy(copySource, content, capacity);
			// The copied elements fill the buffer, but Count starts at zero.
			nextFigure = 0;
		}

		public TurboList(int _capacity)
		{
			capacity = _capacity;
			content = new T[capacity];
			nextFigure = 0;
		}

		public void EnsureCapacity(int i)
		{
			if (i > capacity) 
			{
				// Array.Resize keeps the existing elements; requests at or below the current
				// capacity do nothing.
				Array.Resize(ref content, i);
				capacity = i;
			}
		}

		public void AddArray(T[] source) 
		{
			if (source.Length + nextFigure > capacity)
			{
				// Growth example: capacity 4, Count 3, source length 2 gives 5 > 4, so the new
				// capacity is 4*3/2+2 = 8.
				int newCapacity = (capacity * 3 / 2) + source.Length;
				T[] contentFoo = new T[newCapacity];
				Array.Copy(content, contentFoo, capacity);
				content = contentFoo;
				capacity = newCapacity;
			}
			Array.Copy(source, 0, content, nextFigure, source.Length);
			nextFigure += source.Length;
		}

		public T this [int i] {
			get {
				return content [i];
			}
		}
	}

	public class VectorAccumulator 
	{
		private Vector3 aggregatedFigures = Vector3.zero;

		private int count = 0;

		public void addFigure(Vector3 v) 
		{
			aggregatedFigures += v;
			count++;
		}

		public Vector3 mean 
		{
			get 
			{
				if (count == 0)
					return Vector3.zero;
				else
				{
					float fcount = count;
					// Example: adding (2,0,0) and (4,0,0) gives (6,0,0) / 2 = (3,0,0).
					return aggregatedFigures / fcount;
				}
			}
		}
	}
}

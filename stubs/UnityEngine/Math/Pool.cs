// Stand-in for the Unity engine: UnityEngine.Pool keeps and reuses the objects it is given back.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
	public interface IObjectPool<T> where T : class
	{
		int CountInactive { get; }
		T Get();
		PooledObject<T> Get(out T v);
		void Release(T element);
		void Clear();
	}

	public struct PooledObject<T> : IDisposable where T : class
	{
		private readonly T toReturn;
		private readonly IObjectPool<T> pool;

		internal PooledObject(T value, IObjectPool<T> pool)
		{
			toReturn = value;
			this.pool = pool;
		}

		void IDisposable.Dispose()
		{
			pool.Release(toReturn);
		}
	}

	public class ObjectPool<T> : IObjectPool<T>, IDisposable where T : class
	{
		private readonly Stack<T> stack = new Stack<T>();
		private readonly Func<T> createFunc;
		private readonly Action<T> actionOnGet;
		private readonly Action<T> actionOnRelease;
		private readonly Action<T> actionOnDestroy;
		private readonly int maxSize;
		private readonly bool collectionCheck;

		/// <summary>
		/// defaultCapacity is ignored in this stub. Unity uses it only as the starting capacity of
		/// the pool's internal store, so no result changes.
		/// </summary>
		public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
		{
			if (createFunc == null)
			{
				throw new ArgumentNullException("createFunc");
			}
			if (maxSize <= 0)
			{
				throw new ArgumentException("Max Size must be greater than 0", "maxSize");
			}
			this.createFunc = createFunc;
			this.actionOnGet = actionOnGet;
			this.actionOnRelease = actionOnRelease;
			this.actionOnDestroy = actionOnDestroy;
			this.collectionCheck = collectionCheck;
			this.maxSize = maxSize;
		}

		public int CountAll { get; private set; }
		public int CountActive { get { return CountAll - CountInactive; } }
		public int CountInactive { get { return stack.Count; } }

		public T Get()
		{
			T element;
			if (stack.Count == 0)
			{
				element = createFunc();
				CountAll++;
			}
			else
			{
				element = stack.Pop();
			}
			if (actionOnGet != null)
			{
				actionOnGet(element);
			}
			return element;
		}

		public PooledObject<T> Get(out T v)
		{
			v = Get();
			return new PooledObject<T>(v, this);
		}

		public void Release(T element)
		{
			if (collectionCheck && stack.Count > 0 && stack.Contains(element))
			{
				throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
			}
			if (actionOnRelease != null)
			{
				actionOnRelease(element);
			}
			if (CountInactive < maxSize)
			{
				stack.Push(element);
			}
			else
			{
				CountAll--;
				if (actionOnDestroy != null)
				{
					actionOnDestroy(element);
				}
			}
		}

		public void Clear()
		{
			if (actionOnDestroy != null)
			{
				foreach (T item in stack)
				{
					actionOnDestroy(item);
				}
			}
			// This stub subtracts only the pooled count, so objects that are still handed out stay
			// in CountAll and CountActive. Unity sets CountAll to 0 here.
			CountAll -= stack.Count;
			stack.Clear();
		}

		public void Dispose()
		{
			Clear();
		}
	}

	/// <summary>Collections come back empty: they are cleared when released.</summary>
	public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
	{
		internal static readonly ObjectPool<TCollection> pool = new ObjectPool<TCollection>(() => new TCollection(), null, l => l.Clear());

		public static TCollection Get() { return pool.Get(); }
		public static PooledObject<TCollection> Get(out TCollection value) { return pool.Get(out value); }
		public static void Release(TCollection toRelease) { pool.Release(toRelease); }
	}

	public class ListPool<T> : CollectionPool<List<T>, T>
	{
	}

}

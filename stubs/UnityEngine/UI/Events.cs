// Stand-in for the Unity engine: UnityEvent keeps its listeners in a list and Invoke really calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	/// Common part of every UnityEvent: a list of listeners called in the order they were added.
	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Only listeners added at run time are kept; unlike Unity, this stub has no persistent
		/// listeners set up in the Inspector, so a serialized event calls nothing until AddListener
		/// runs.
		/// </summary>
		private readonly List<Delegate> listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call)
		{
			if (call != null)
			{
				listeners.Add(call);
			}
		}

		protected void RemoveDelegate(Delegate call)
		{
			listeners.RemoveAll(x => x.Equals(call));
		}

		protected Delegate[] Snapshot()
		{
			return listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0, T1>)d)(arg0, arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
			}
		}
	}
}

using UnityEngine;

namespace LanleTix
{
	/// <summary>
	/// A singleton that lives only as long as its scene object: it is not kept across scene loads
	/// and Me becomes null once the instance is destroyed.
	/// </summary>
	public abstract class TemporalSingleton<T> : MonoBehaviour where T : Component
	{
		private static T me;

		public static T Me
		{
			get
			{
				// An instance whose own Awake hides this one's still becomes reachable.
				if (me == null)
				{
					me = FindObjectOfType<T>();
				}

				return me;
			}
		}

		void Awake()
		{
			// The newest instance takes over: it belongs to the scene that is now loaded.
			me = this as T;

			Init();
		}

		protected virtual void Init() { }

		protected virtual void OnSingletonDestroy() { }

		void OnDestroy()
		{
			if (me == this)
			{
				OnSingletonDestroy();
				me = null;
			}
		}
	}
}

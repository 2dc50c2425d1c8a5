/*
 * Keeps one live instance per type across scene loads; a later duplicate calls ReInit on the first
 * instance, then destroys its own object.
 */
using UnityEngine;

namespace LanleTix
{
	public abstract class Singleton<T> : MonoBehaviour where T : Component
	{
		private static T me;

		public static T Me
		{
			get => me;
		}

		void Awake()
		{
			if (me != null)
			{
				(me as Singleton<T>).ReInit();
				DestroyImmediate(gameObject);
				return;
			}

			me = GetComponent<T>();

			var rootObject = transform;

			// DontDestroyOnLoad works on root objects, so the whole hierarchy above this one is
			// kept.
			while (rootObject.parent != null)
			{
				rootObject = rootObject.parent;
			}

			DontDestroyOnLoad(rootObject.gameObject);

			Init();
		}

		protected virtual void Init() { }
		protected virtual void ReInit() { }

		protected virtual void SingletonClose() { }

		protected virtual void OnDestroy()
		{
			// Duplicates destroyed in Awake skip SingletonClose.
			if (this == me)
			{
				SingletonClose();
			}
		}
	}
}

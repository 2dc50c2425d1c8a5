// Stand-in for the Unity engine: Object with names, ids, Instantiate (a real clone), Destroy and the "destroyed is null" rule.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class Object
	{
		private static int nextInstanceId = 1;
		private static readonly Dictionary<int, WeakReference<Object>> registry = new Dictionary<int, WeakReference<Object>>();

		[NonSerialized]
		private int instanceId;
		[NonSerialized]
		private string objectName = "";
		[NonSerialized]
		internal bool isDestroyed;
		[NonSerialized]
		internal bool destroyPending;
		[NonSerialized]
		private HideFlags flags;

		public Object()
		{
			lock (registry)
			{
				instanceId = nextInstanceId++;
				registry[instanceId] = new WeakReference<Object>(this);
				if (registry.Count > 4096 && registry.Count % 4096 == 0)
				{
					PruneRegistry();
				}
			}
		}

		public virtual string name
		{
			get
			{
				return objectName;
			}
			set
			{
				objectName = value ?? "";
			}
		}

		public HideFlags hideFlags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool IsNullOrDead(Object o)
		{
			return ReferenceEquals(o, null) || o.isDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNullOrDead(a);
			bool bNull = IsNullOrDead(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNullOrDead(o);
		}

		// ---- registry ----

		private static void PruneRegistry()
		{
			List<int> dead = new List<int>();
			foreach (KeyValuePair<int, WeakReference<Object>> pair in registry)
			{
				Object o;
				if (!pair.Value.TryGetTarget(out o) || o.isDestroyed)
				{
					dead.Add(pair.Key);
				}
			}
			foreach (int id in dead)
			{
				registry.Remove(id);
			}
		}

		internal static IEnumerable<Object> AllLiveObjects()
		{
			List<Object> result = new List<Object>();
			lock (registry)
			{
				List<int> dead = new List<int>();
				foreach (KeyValuePair<int, WeakReference<Object>> pair in registry)
				{
					Object o;
					if (pair.Value.TryGetTarget(out o) && !o.isDestroyed)
					{
						result.Add(o);
					}
					else
					{
						dead.Add(pair.Key);
					}
				}
				foreach (int id in dead)
				{
					registry.Remove(id);
				}
			}
			result.Sort((x, y) => x.instanceId.CompareTo(y.instanceId));
			return result;
		}

		internal static Object FindByInstanceId(int id)
		{
			WeakReference<Object> w;
			Object o;
			lock (registry)
			{
				if (registry.TryGetValue(id, out w) && w.TryGetTarget(out o) && !o.isDestroyed)
				{
					return o;
				}
			}
			return null;
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, true, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Instantiate(original, parent, true, true, position, rotation);
		}

		public static Object Instantiate(Object original, Scene scene)
		{
			Object clone = Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
			GameObject go = Cloner.GameObjectOf(clone);
			if (go != null)
			{
				SceneManager.MoveGameObjectToScene(go, scene);
			}
			return clone;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNullOrDead(obj))
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here, so assets are destroyed like scene objects; Unity
		/// refuses to destroy an asset unless this argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNullOrDead(obj))
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			EngineLoop.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = Cloner.GameObjectOf(target);
			if (go == null)
			{
				return;
			}
			SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T), false);
		}

		public static T FindObjectOfType<T>(bool includeInactive) where T : Object
		{
			return (T)FindObjectOfType(typeof(T), includeInactive);
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectOfType(type, false);
		}

		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			return EngineLoop.FindSceneObjects(type, includeInactive).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineLoop.FindSceneObjects(typeof(T), false).Cast<T>().ToArray();
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			return EngineLoop.FindSceneObjects(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineLoop.FindSceneObjects(type, false).ToArray();
		}

		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			return EngineLoop.FindSceneObjects(type, includeInactive).ToArray();
		}

		public static T FindAnyObjectByType<T>() where T : Object
		{
			return FindObjectOfType<T>();
		}

		public static T FindFirstObjectByType<T>() where T : Object
		{
			return FindObjectOfType<T>();
		}

		/// <summary>
		/// Both FindObjectsByType overloads ignore sortMode here; Unity sorts the result by
		/// instance ID when FindObjectsSortMode.InstanceID is passed.
		/// </summary>
		public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
		{
			return FindObjectsOfType<T>();
		}

		public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
		{
			return FindObjectsOfType<T>(findObjectsInactive == FindObjectsInactive.Include);
		}
	}

	public enum FindObjectsSortMode
	{
		None,
		InstanceID
	}

	public enum FindObjectsInactive
	{
		Exclude,
		Include
	}
}

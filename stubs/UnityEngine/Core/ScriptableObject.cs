// Stand-in for the Unity engine: ScriptableObject is a plain data asset; CreateInstance runs Awake and OnEnable.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		[NonSerialized]
		internal bool awoken;
		[NonSerialized]
		internal bool enableCalled;

		public ScriptableObject()
		{
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type type = Messages.FindType(className);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
				return null;
			}
			return CreateInstance(type);
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = CreateBlank(type);
			if (so != null)
			{
				so.Created();
			}
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal static ScriptableObject CreateBlank(Type type)
		{
			if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Instance of " + (type == null ? "null" : type.FullName) + " couldn't be created because it is not a concrete ScriptableObject.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(so);
			return so;
		}

		// Awake then OnEnable, as after creation or loading.
		internal void Created()
		{
			if (!awoken)
			{
				awoken = true;
				Messages.Call(this, Messages.Of(GetType()).Awake);
			}
			if (!enableCalled && !isDestroyed)
			{
				enableCalled = true;
				Messages.Call(this, Messages.Of(GetType()).OnEnable);
			}
		}

		/// <summary>
		/// Empty in this stub, where nothing is marked dirty. Unity marks the object as changed in
		/// the editor.
		/// </summary>
		public void SetDirty()
		{
		}
	}
}

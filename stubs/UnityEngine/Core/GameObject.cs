// Stand-in for the Unity engine: GameObject holds real components, activity, tags, layers and scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized]
		internal readonly List<Component> components = new List<Component>();
		[NonSerialized]
		internal Transform transformComponent;
		[NonSerialized]
		internal SceneData sceneData;
		[NonSerialized]
		internal bool isAsset;

		private bool selfActive = true;
		private string tagName = "Untagged";
		private int layerIndex;
		private bool staticFlag;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineLoop.creatingAssets > 0;
			bool rect = components != null && components.Contains(typeof(RectTransform));
			Transform t = rect ? new RectTransform() : new Transform();
			AttachComponent(t);
			transformComponent = t;
			if (!isAsset)
			{
				sceneData = SceneManager.ActiveSceneData;
				EngineLoop.RegisterGameObject(this);
			}
			if (components != null)
			{
				foreach (Type type in components)
				{
					if (type != typeof(Transform) && type != typeof(RectTransform))
					{
						AddComponent(type);
					}
				}
			}
		}

		internal void AttachComponent(Component c)
		{
			c.gameObjectRef = this;
			components.Add(c);
		}

		public Transform transform
		{
			get
			{
				return transformComponent;
			}
		}

		public GameObject gameObject
		{
			get
			{
				return this;
			}
		}

		public bool activeSelf
		{
			get
			{
				return selfActive;
			}
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!selfActive)
				{
					return false;
				}
				Transform p = transformComponent.parentRef;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		[Obsolete("use activeSelf / SetActive")]
		public bool active
		{
			get
			{
				return activeInHierarchy;
			}
			set
			{
				SetActive(value);
			}
		}

		public bool isStatic
		{
			get
			{
				return staticFlag;
			}
			set
			{
				staticFlag = value;
			}
		}

		public string tag
		{
			get
			{
				return tagName;
			}
			set
			{
				// Any non-empty string is stored as a tag, and null or empty becomes "Untagged".
				// Unity instead throws a UnityException when the tag is not defined in the tag
				// manager.
				tagName = string.IsNullOrEmpty(value) ? "Untagged" : value;
			}
		}

		public int layer
		{
			get
			{
				return layerIndex;
			}
			set
			{
				// Any int is stored as the layer. Unity only accepts layers 0 to 31 and logs an
				// error for other values.
				layerIndex = value;
			}
		}

		public Scene scene
		{
			get
			{
				GameObject root = transformComponent.root.gameObject;
				return new Scene(root.sceneData);
			}
		}

		public bool CompareTag(string tag)
		{
			return tagName == tag;
		}

		public void SetActive(bool value)
		{
			if (selfActive == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			selfActive = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive)
			{
				EngineLoop.OnHierarchyActiveChanged(this, nowActive);
			}
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (isDestroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
			if (componentType == typeof(Transform))
			{
				return transformComponent;
			}
			if (componentType == typeof(RectTransform))
			{
				RectTransform existing = transformComponent as RectTransform;
				if (existing != null)
				{
					return existing;
				}
				RectTransform rt = new RectTransform();
				rt.gameObjectRef = this;
				rt.TakeOverFrom(transformComponent);
				int index = components.IndexOf(transformComponent);
				components[index] = rt;
				transformComponent.isDestroyed = true;
				transformComponent = rt;
				return rt;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType.FullName);
				return null;
			}
			foreach (Type required in RequiredComponents(componentType))
			{
				if (GetComponent(required) == null && !required.IsAbstract)
				{
					AddComponent(required);
				}
			}
			// Nothing here checks [DisallowMultipleComponent], so a second component of such a
			// type is always added. Unity refuses it and returns null.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.FillSerializedDefaults(c);
			AttachComponent(c);
			// A collider added to an object that shows a mesh fits the mesh's bounds.
			MeshFilter filter = GetComponent<MeshFilter>();
			if (c is Collider && filter != null && filter.sharedMesh != null && filter.sharedMesh.bounds.size != Vector3.zero)
			{
				((Collider)c).FitTo(filter.sharedMesh.bounds);
			}
			EngineLoop.OnComponentAdded(c);
			return c;
		}

		private static IEnumerable<Type> RequiredComponents(Type type)
		{
			foreach (object attribute in type.GetCustomAttributes(true))
			{
				if (attribute.GetType().Name != "RequireComponent")
				{
					continue;
				}
				foreach (FieldInfo f in attribute.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					Type t = f.GetValue(attribute) as Type;
					if (t != null && typeof(Component).IsAssignableFrom(t))
					{
						yield return t;
					}
				}
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.isDestroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.isDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (!c.isDestroyed && (c.GetType().Name == type || c.GetType().FullName == type))
				{
					return c;
				}
			}
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			component = GetComponent(type);
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.isDestroyed).Cast<T>().ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.isDestroyed).ToArray();
		}

		public void GetComponents(Type type, List<Component> results)
		{
			results.Clear();
			results.AddRange(GetComponents(type));
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				yield break;
			}
			yield return this;
			foreach (Transform child in transformComponent.children.ToArray())
			{
				foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive))
				{
					yield return g;
				}
			}
		}

		internal IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
		{
			Transform t = transformComponent;
			while (t != null)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					yield return t.gameObject;
				}
				t = t.parentRef;
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject g in SelfAndDescendants(includeInactive))
			{
				T c = g.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (GameObject g in SelfAndDescendants(includeInactive))
			{
				Component c = g.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			foreach (GameObject g in SelfAndAncestors(includeInactive))
			{
				T c = g.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentInParent(type, false);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			foreach (GameObject g in SelfAndAncestors(includeInactive))
			{
				Component c = g.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInParent<T>(includeInactive));
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			return SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && !c.isDestroyed)
				{
					received |= Messages.SendTo(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject g in SelfAndAncestors(false).ToArray())
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour && !c.isDestroyed)
					{
						received |= Messages.SendTo(c, methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in SelfAndDescendants(false).ToArray())
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour && !c.isDestroyed)
					{
						received |= Messages.SendTo(c, methodName, parameter);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				bool rootOnly = name.StartsWith("/");
				string first = path.Split('/')[0];
				string rest = path.Substring(first.Length).TrimStart('/');
				foreach (GameObject g in EngineLoop.LiveGameObjects())
				{
					if (g.name != first || !g.activeInHierarchy)
					{
						continue;
					}
					if (rootOnly && g.transform.parentRef != null)
					{
						continue;
					}
					if (rest.Length == 0)
					{
						return g;
					}
					Transform t = g.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
				return null;
			}
			foreach (GameObject g in EngineLoop.LiveGameObjects())
			{
				if (g.name == name && g.activeInHierarchy)
				{
					return g;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An unknown tag simply finds nothing here and gives null. In Unity,
			// FindGameObjectWithTag and FindGameObjectsWithTag throw a UnityException when the tag
			// is not defined.
			return EngineLoop.LiveGameObjects().FirstOrDefault(g => g.tagName == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.LiveGameObjects().Where(g => g.tagName == tag && g.activeInHierarchy).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// This only makes an empty object named after the type, with just its Transform.
			// Unity's CreatePrimitive also adds a MeshFilter with the primitive mesh, a
			// MeshRenderer and a matching collider.
			GameObject go = new GameObject(type.ToString());
			return go;
		}
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException()
		{
		}

		public MissingReferenceException(string message) : base(message)
		{
		}
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException()
		{
		}

		public MissingComponentException(string message) : base(message)
		{
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}
}

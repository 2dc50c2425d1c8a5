// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke) run on EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized]
		internal GameObject gameObjectRef;

		public GameObject gameObject
		{
			get
			{
				return gameObjectRef;
			}
		}

		public Transform transform
		{
			get
			{
				return gameObjectRef == null ? null : gameObjectRef.transform;
			}
		}

		public override string name
		{
			get
			{
				return gameObjectRef == null ? base.name : gameObjectRef.name;
			}
			set
			{
				if (gameObjectRef == null)
				{
					base.name = value;
				}
				else
				{
					gameObjectRef.name = value;
				}
			}
		}

		public string tag
		{
			get
			{
				return gameObjectRef.tag;
			}
			set
			{
				gameObjectRef.tag = value;
			}
		}

		public bool CompareTag(string tag)
		{
			return gameObjectRef.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return gameObjectRef.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObjectRef.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return gameObjectRef.GetComponent(type);
		}

		public bool TryGetComponent<T>(out T component)
		{
			return gameObjectRef.TryGetComponent(out component);
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			return gameObjectRef.TryGetComponent(type, out component);
		}

		public T[] GetComponents<T>()
		{
			return gameObjectRef.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> results)
		{
			gameObjectRef.GetComponents(results);
		}

		public Component[] GetComponents(Type type)
		{
			return gameObjectRef.GetComponents(type);
		}

		public void GetComponents(Type type, List<Component> results)
		{
			gameObjectRef.GetComponents(type, results);
		}

		public T GetComponentInChildren<T>()
		{
			return gameObjectRef.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return gameObjectRef.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return gameObjectRef.GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return gameObjectRef.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObjectRef.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			gameObjectRef.GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			gameObjectRef.GetComponentsInChildren(includeInactive, results);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return gameObjectRef.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return gameObjectRef.GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return gameObjectRef.GetComponentInParent<T>(includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			return gameObjectRef.GetComponentInParent(type, false);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			return gameObjectRef.GetComponentInParent(type, includeInactive);
		}

		public T[] GetComponentsInParent<T>()
		{
			return gameObjectRef.GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return gameObjectRef.GetComponentsInParent<T>(includeInactive);
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			gameObjectRef.GetComponentsInParent(includeInactive, results);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			return gameObjectRef.GetComponentsInParent(type, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			gameObjectRef.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			gameObjectRef.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			gameObjectRef.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			gameObjectRef.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObjectRef.SendMessageUpwards(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			gameObjectRef.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			gameObjectRef.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			gameObjectRef.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			gameObjectRef.BroadcastMessage(methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		private bool enabledFlag = true;

		public bool enabled
		{
			get
			{
				return enabledFlag;
			}
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				EngineLoop.OnBehaviourEnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled
		{
			get
			{
				return enabledFlag && gameObjectRef != null && gameObjectRef.activeInHierarchy && !gameObjectRef.isAsset && !isDestroyed;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized]
		internal bool awoken;
		[NonSerialized]
		internal bool started;
		[NonSerialized]
		internal bool enableCalled;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (isDestroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy || gameObjectRef.isAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.CallForEnumerator(this, methodName, value);
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (isDestroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy || gameObjectRef.isAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		[Obsolete]
		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				return;
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Root == routine)
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null)
			{
				return;
			}
			routine.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.MethodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}

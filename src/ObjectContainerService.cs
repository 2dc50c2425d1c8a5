/*
 * Keeps an in-memory list of registered MonoBehaviours and answers lookups by exact type, by
 * assignable type, by name or by a caller's predicate. Registration adds without checking for
 * duplicates, and removal drops one occurrence, so an object registered twice must be unregistered
 * twice. Initialization only sets the Initialized flag and calls the callback at once; the scene
 * hooks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ObjectContainerService : IObjectContainerService
{
    #region Fields

    private readonly List<MonoBehaviour> registerObjects = new List<MonoBehaviour>();

    #endregion

    #region Public Interface

    public bool Initialized { get; private set; }

    public void Initialize(Action initialized)
    {
        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        Initialized = false;
    }

    public void HandleLeavingKitchenGame()
    {
    }

    public void HandleKitchenSceneLoaded()
    {
        // nothing to do
    }

    public void HandleKitchenSceneShown()
    {
        // nothing to do
    }

    public void RegisterObject<T>(T t) where T : MonoBehaviour
    {
        this.registerObjects.Add(t);
    }

    public void UnRegisterObject<T>(T t) where T : MonoBehaviour
    {
        this.registerObjects.Remove(t);
    }

    public T GetObject<T>() where T : MonoBehaviour
    {
        // Matches only the exact runtime type, so a subclass of T is not returned. Yields null
        // when nothing matches.
        return (T)this.registerObjects.FirstOrDefault(x => x.GetType() == typeof(T));
    }

    public List<T> GetObjects<T>(bool includeDerivedTypes = false) where T : MonoBehaviour
    {
        var list = new List<T>();

        foreach (var registerObject in this.registerObjects)
        {
            // When derived types are allowed and this check fails, the exact-type branch cannot
            // match either, so no object is added twice.
            if (includeDerivedTypes && typeof(T).IsAssignableFrom(registerObject.GetType()))
            {
                list.Add(registerObject as T);
            }
            else if (typeof(T) == registerObject.GetType())
            {
                list.Add(registerObject as T);
            }
        }

        return list;
    }
    
	public List<T> GetObjects<T>(Func<T, bool> filterMethod, bool includeDerivedTypes = false) where T : MonoBehaviour
	{
		var list = new List<T>();

		foreach (var registerObject in registerObjects)
        {
            T itemT = registerObject as T;
            // Both branches require a filter, so a null filter gives an empty list.
            if (includeDerivedTypes && typeof(T).IsAssignableFrom(registerObject.GetType()) && filterMethod != null && filterMethod(itemT))
			{
				list.Add(registerObject as T);
			}
			else if (typeof(T) == registerObject.GetType() && filterMethod != null && filterMethod(itemT))
			{
				list.Add(registerObject as T);
			}
		}

		return list;
	}

	public T GetObject<T>(string objectName) where T : MonoBehaviour
	{
		// Matches by GameObject name only, ignoring type, then casts the first hit to T.
		return (T)this.registerObjects.Find(f => f.name == objectName);
	}

	public T GetObject<T>(Func<T, bool> filterMethod) where T : MonoBehaviour
	{
		foreach (var registerObject in registerObjects)
		{
            // Unlike the parameterless overload, the as cast accepts subclasses of T. The first
            // object in registration order that passes the filter wins.
            var item = registerObject as T;
            if (item != null && filterMethod(item))
			{
				return item;
            }
		}

        return default(T);
    }

	private bool ExactTypePredicate<T>(MonoBehaviour monoBehaviour)
    {
		// True only when the runtime type is exactly T.
		return monoBehaviour.GetType() == typeof(T);
	}

	private bool DerivedIncludedTypePredicate<T>(MonoBehaviour monoBehaviour)
	{
		return typeof(T).IsAssignableFrom(monoBehaviour.GetType());
	}

	#endregion

	#region Private Methods

	#endregion
}

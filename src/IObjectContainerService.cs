/*
 * Registry of MonoBehaviour instances looked up by type. Objects are registered and unregistered,
 * then fetched singly or as lists, optionally including derived types, filtered by a predicate, or
 * matched by object name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IObjectContainerService : IKitchenService, Initialization.IInitializable
{
	void RegisterObject<T>(T t) where T : MonoBehaviour;

	void UnRegisterObject<T>(T t) where T : MonoBehaviour;

	T GetObject<T>() where T : MonoBehaviour;

	List<T> GetObjects<T>(bool includeDerivedTypes = false) where T : MonoBehaviour;

	List<T> GetObjects<T>(Func<T, bool> filterMethod, bool includeDerivedTypes = false) where T : MonoBehaviour;

	T GetObject<T>(string objectName) where T : MonoBehaviour;

	T GetObject<T>(Func<T, bool> filterMethod) where T : MonoBehaviour;
}

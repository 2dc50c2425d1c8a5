/*
 * Creates one instance of each game service type on Initialize, hands them out by type and tracks
 * one as the current service. Switching deinitializes the previous current service first, and
 * initializing the new one is a separate call. Deinitialize tears down every initialized service
 * and empties the registry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Baking;
using Initialization;
using Pizza;
using Shelter;
using Sushi;

public class ServicesManager : IInitializable
{
	/// <summary>
	/// Keyed by each service's concrete type, and null until Initialize runs, so lookups before
	/// then throw.
	/// </summary>
	private Dictionary<Type, IGameService> createdServices;

	public bool Initialized { get; private set; }
	public IGameService CurrentGameService { get; private set; }

	public void Initialize(Action initialized)
	{
		createdServices = new Dictionary<Type, IGameService>();

		CreateGameServices();

		Initialized = true;
	}

	public void Deinitialize()
	{
		Initialized = false;

		foreach (KeyValuePair<Type, IGameService> keyValuePair in createdServices)
		{
			if (keyValuePair.Key == null)
			{
				Debug.LogError("Deinitialize: Empty service info");
			}
			else if (createdServices[keyValuePair.Key] == null)
			{
				Debug.LogError("Deinitialize: Service is empty: " + keyValuePair.Key);
			}
			else if (createdServices[keyValuePair.Key].Initialized)
			{
				createdServices[keyValuePair.Key].Deinitialize();
			}
		}

		createdServices.Clear();
	}

	public void SwitchCurrentService<T>() where T : IGameService
	{
		DeinitializeCurrentService();
		// GetService returns default (null for a class) when T was never created, which leaves no
		// current service.
		CurrentGameService = GetService<T>();
	}

	public void InitializeCurrentService(Action onInitialized = null)
	{
		// The callback runs in both branches: it is passed to the service when it still needs
		// initializing, or invoked at once when there is no current service or it is already
		// initialized.
		if (CurrentGameService != null && !CurrentGameService.Initialized)
		{
			CurrentGameService.Initialize(onInitialized);
		}
		else
        {
            onInitialized?.Invoke();
        }
	}

	public void SwitchCurrentServiceToNone()
	{
		DeinitializeCurrentService();
		CurrentGameService = null;
	}

	public bool TryGetService<T>(out T service) where T : IGameService
	{
		service = default(T);

		if (HasService<T>())
		{
			service = GetService<T>();
			return true;
		}

		return false;
	}

	public T GetService<T>() where T : IGameService
	{
		if (HasService<T>())
		{
			return (T)createdServices[typeof(T)];
		}

		return default(T);
	}

	private bool HasService<T>() where T : IGameService
	{
		return createdServices.ContainsKey(typeof(T));
	}

	private void CreateGameServices()
	{
		CreateService<SushiGameService>();
		CreateService<ShelterService>();
		CreateService<BakingService>();
		CreateService<PizzaService>();
		CreateService<ClassicGameService>();
	}

	private T CreateService<T>() where T : IGameService
	{
		// Repeat calls for the same T return the existing instance instead of creating a second
		// one.
		if (!HasService<T>())
		{
			T t = CreateServiceInstance<T>();
			createdServices.Add(typeof(T), t);
		}

		return (T)createdServices[typeof(T)];
	}

	private void DeinitializeCurrentService()
	{
		if (CurrentGameService != null && CurrentGameService.Initialized)
		{
			CurrentGameService.Deinitialize();
		}
	}

	private T CreateServiceInstance<T>() where T : IGameService
	{
		// T needs a public parameterless constructor, or this throws at runtime.
		return Activator.CreateInstance<T>();
	}
}

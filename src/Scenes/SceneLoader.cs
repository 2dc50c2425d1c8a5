/*
 * Loads Unity scenes asynchronously, one at a time, and reports each finished load first through
 * that call's callback and then through the SceneLoaded event. LoadScene stores the callback and a
 * new handle, starts SceneManager.LoadSceneAsync and subscribes to its completion. Initialize only
 * sets a flag and calls back at once.
 */
using System;
using Initialization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Scenes
{
	public class SceneLoader : ISceneLoader, IInitializable
	{
		public event Action SceneLoaded;

		public bool Initialized { get; private set; }

		public bool IsLoadingScene { get; private set; }

		public ISceneLoadHandle CurrentSceneLoadHandle
		{
			get
			{
				return InternalSceneLoadHandle;
			}
		}

		private SceneLoadHandle InternalSceneLoadHandle { get; set; }

		private Action CallbackToInvoke { get; set; }

		public void Initialize(Action initialized)
		{
			Initialized = true;
			if (initialized != null)
			{
				initialized();
			}
		}

		public void Deinitialize()
		{
			Initialized = false;
		}

		public void LoadScene(string sceneName, Action completed)
		{
			LoadScene(sceneName, completed, LoadSceneMode.Single);
		}

		public void LoadScene(string sceneName, Action completed, LoadSceneMode loadSceneMode = LoadSceneMode.Single)
		{
			// A call made while a load is running is dropped, and its callback never runs.
			if (!IsLoadingScene)
			{
				IsLoadingScene = true;
				CallbackToInvoke = completed;
				InternalSceneLoadHandle = new SceneLoadHandle(sceneName);
				HandleAssignAsyncOperation(loadSceneMode);
			}
		}

		private void HandleAssignAsyncOperation(LoadSceneMode selectedLoadSceneMode)
		{
			AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(InternalSceneLoadHandle.SceneName, selectedLoadSceneMode);
			asyncOperation.completed += AsyncOperationOnCompleted;
			InternalSceneLoadHandle.AssignLoadOperation(asyncOperation);
		}

		private void AsyncOperationOnCompleted(AsyncOperation asyncOperation)
		{
			// The busy flag is cleared before the callbacks run, so a callback can start the next
			// load.
			IsLoadingScene = false;
			if (CallbackToInvoke != null)
			{
				CallbackToInvoke();
			}

			if (SceneLoaded != null)
			{
				SceneLoaded();
			}
		}
	}
}

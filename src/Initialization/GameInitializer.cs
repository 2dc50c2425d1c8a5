/*
 * Before the first scene loads, logs the game version and starts Game initialization. The static
 * Initialized flag turns true only when Game reports completion through OnGameInitialized.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable 168 // disable variable declared but not used.

namespace Initialization
{
	public static class GameInitializer
	{
		private const string INITIALIZATION_SCENE_NAME = "main";

		public static bool Initialized { get; private set; }

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void Initialize()
		{
			Debug.Log("Game version: " + VersionCheck.Version);

			Game.Initialize(OnGameInitialized);
		}

		private static void OnGameInitialized()
		{
			Debug.Log("Game initialized.");
			Initialized = true;
		}
	}
}

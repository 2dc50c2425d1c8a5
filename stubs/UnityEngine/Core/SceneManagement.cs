// Stand-in for the Unity engine: scenes are not authored here; loading a scene by name makes an empty scene with that name
// (filled by a builder registered with SceneManager.RegisterSceneBuilder, if any) and fires the scene events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		public int handle;
		public string name;
		public int buildIndex;
		public bool isLoaded;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public enum LocalPhysicsMode
	{
		None = 0,
		Physics2D = 1,
		Physics3D = 2
	}

	public enum UnloadSceneOptions
	{
		None,
		UnloadAllEmbeddedSceneObjects
	}

	public struct LoadSceneParameters
	{
		public LoadSceneMode loadSceneMode;
		public LocalPhysicsMode localPhysicsMode;

		public LoadSceneParameters(LoadSceneMode mode)
		{
			loadSceneMode = mode;
			localPhysicsMode = LocalPhysicsMode.None;
		}

		public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode)
		{
			loadSceneMode = mode;
			localPhysicsMode = physicsMode;
		}
	}

	public struct CreateSceneParameters
	{
		public LocalPhysicsMode localPhysicsMode;

		public CreateSceneParameters(LocalPhysicsMode physicsMode)
		{
			localPhysicsMode = physicsMode;
		}
	}

	public struct Scene : IEquatable<Scene>
	{
		private readonly SceneData data;

		internal Scene(SceneData data)
		{
			this.data = data;
		}

		internal SceneData Data
		{
			get
			{
				return data;
			}
		}

		public int handle
		{
			get
			{
				return data == null ? 0 : data.handle;
			}
		}

		public string name
		{
			get
			{
				return data == null ? null : data.name;
			}
			set
			{
				if (data != null)
				{
					data.name = value;
				}
			}
		}

		public string path
		{
			get
			{
				return data == null ? null : "Assets/Scenes/" + data.name + ".unity";
			}
		}

		public int buildIndex
		{
			// This path is always built from the scene name, so it never reflects where the scene
			// asset actually sits, unlike Unity, which returns the real asset path.
			get
			{
				return data == null ? -1 : data.buildIndex;
			}
		}

		public bool isLoaded
		{
			get
			{
				return data != null && data.isLoaded;
			}
		}

		public bool isDirty
		{
			get
			{
				// This is always false in this stub. Unity's editor reports true when the scene
				// has unsaved changes.
				return false;
			}
		}

		/// <summary>
		/// This value lives in each Scene copy, not in the shared SceneData. Setting it on one copy
		/// is not seen through another copy, such as the one from GetActiveScene, unlike Unity,
		/// which stores it with the scene.
		/// </summary>
		public bool isSubScene { get; set; }

		public int rootCount
		{
			get
			{
				return data == null ? 0 : data.roots.Count(g => !g.isDestroyed);
			}
		}

		public bool IsValid()
		{
			return data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			if (data == null)
			{
				throw new ArgumentException("The scene is invalid.");
			}
			return data.roots.Where(g => !g.isDestroyed).ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			rootGameObjects.AddRange(GetRootGameObjects());
		}

		public bool Equals(Scene other)
		{
			return ReferenceEquals(data, other.data);
		}

		public override bool Equals(object other)
		{
			return other is Scene && Equals((Scene)other);
		}

		public override int GetHashCode()
		{
			return handle;
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return !lhs.Equals(rhs);
		}

		public override string ToString()
		{
			return name ?? "(invalid scene)";
		}
	}

	public static class SceneManager
	{
		private sealed class PendingLoad
		{
			public string name;
			public int buildIndex;
			public LoadSceneMode mode;
			public AsyncOperation operation;
		}

		private static readonly List<SceneData> scenes = new List<SceneData>();
		private static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
		private static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();
		private static readonly List<string> buildScenes = new List<string>();
		private static SceneData active;
		private static SceneData dontDestroy;
		private static SceneData loading;
		private static int nextHandle = 1;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		// Stand-in only: the name of the scene EngineLoop.Start loads first (build index 0 if the build list is empty).
		public static string firstSceneName = "main";

		// Stand-in only: the scene names of the build settings, in build-index order.
		public static void SetBuildScenes(params string[] names)
		{
			buildScenes.Clear();
			buildScenes.AddRange(names);
		}

		// Stand-in only: builder(scene) runs each time a scene of that name loads, before sceneLoaded; it creates the scene's objects.
		public static void RegisterSceneBuilder(string sceneName, Action<Scene> builder)
		{
			if (builder == null)
			{
				builders.Remove(sceneName);
			}
			else
			{
				builders[sceneName] = builder;
			}
		}

		internal static SceneData ActiveSceneData
		{
			get
			{
				if (loading != null)
				{
					return loading;
				}
				if (active == null)
				{
					active = NewScene(buildScenes.Count > 0 ? buildScenes[0] : firstSceneName, 0);
				}
				return active;
			}
		}

		private static SceneData NewScene(string name, int buildIndex)
		{
			SceneData s = new SceneData { handle = nextHandle++, name = name, buildIndex = buildIndex, isLoaded = true };
			scenes.Add(s);
			return s;
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (dontDestroy == null)
			{
				dontDestroy = new SceneData { handle = nextHandle++, name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
			}
			MoveRoot(root, dontDestroy);
		}

		private static void MoveRoot(GameObject root, SceneData target)
		{
			if (root.isAsset || root.sceneData == target)
			{
				return;
			}
			root.sceneData?.roots.Remove(root);
			foreach (GameObject g in root.SelfAndDescendants(true))
			{
				g.sceneData = target;
			}
			target.roots.Add(root);
		}

		public static int sceneCount
		{
			get
			{
				SceneData unused = ActiveSceneData;
				return scenes.Count;
			}
		}

		public static int loadedSceneCount
		{
			get
			{
				return sceneCount;
			}
		}

		public static int sceneCountInBuildSettings
		{
			get
			{
				return buildScenes.Count;
			}
		}

		public static Scene GetActiveScene()
		{
			return new Scene(ActiveSceneData);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.Data == null || !scene.Data.isLoaded || !scenes.Contains(scene.Data))
			{
				return false;
			}
			Scene old = GetActiveScene();
			active = scene.Data;
			if (old != scene)
			{
				activeSceneChanged?.Invoke(old, scene);
			}
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			SceneData unused = ActiveSceneData;
			if (index < 0 || index >= scenes.Count)
			{
				throw new ArgumentException("Invalid scene index " + index);
			}
			return new Scene(scenes[index]);
		}

		public static Scene GetSceneByName(string name)
		{
			SceneData unused = ActiveSceneData;
			return new Scene(scenes.FirstOrDefault(s => s.name == name || "Assets/Scenes/" + s.name + ".unity" == name));
		}

		public static Scene GetSceneByPath(string scenePath)
		{
			// Only the file name is matched here, so two paths that differ only by folder find the
			// same scene, unlike Unity, which matches the full asset path.
			return GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(scenePath));
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			SceneData unused = ActiveSceneData;
			return new Scene(scenes.FirstOrDefault(s => s.buildIndex == buildIndex));
		}

		public static Scene CreateScene(string sceneName)
		{
			// A second scene with an existing name is accepted here. Unity throws when a scene of
			// that name already exists.
			return new Scene(NewScene(sceneName, -1));
		}

		public static Scene CreateScene(string sceneName, CreateSceneParameters parameters)
		{
			// The physics mode is ignored in this stub.
			return CreateScene(sceneName);
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go == null || scene.Data == null)
			{
				throw new ArgumentException("MoveGameObjectToScene needs a valid GameObject and scene.");
			}
			if (go.transform.parentRef != null)
			{
				throw new ArgumentException("Gameobject is not a root in a scene");
			}
			MoveRoot(go, scene.Data);
		}

		private static string NameOf(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < buildScenes.Count ? buildScenes[buildIndex] : "Scene" + buildIndex;
		}

		private static int IndexOf(string name)
		{
			int i = buildScenes.IndexOf(name);
			if (i < 0)
			{
				i = buildScenes.FindIndex(n => System.IO.Path.GetFileNameWithoutExtension(n) == System.IO.Path.GetFileNameWithoutExtension(name));
			}
			return i;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			// A name not in the build list still loads here, as an empty scene with build index
			// -1. Unity instead logs an error and loads nothing.
			Queue(sceneName, IndexOf(sceneName), mode, false);
		}

		public static Scene LoadScene(string sceneName, LoadSceneParameters parameters)
		{
			// This always returns an invalid scene, unlike Unity, which returns the scene being
			// loaded. The local physics mode is ignored as well.
			Queue(sceneName, IndexOf(sceneName), parameters.loadSceneMode, false);
			return default(Scene);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			Queue(NameOf(sceneBuildIndex), sceneBuildIndex, mode, false);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Queue(sceneName, IndexOf(sceneName), mode, true);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters)
		{
			// The local physics mode is ignored in this stub.
			return Queue(sceneName, IndexOf(sceneName), parameters.loadSceneMode, true);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			return Queue(NameOf(sceneBuildIndex), sceneBuildIndex, mode, true);
		}

		private static AsyncOperation Queue(string name, int buildIndex, LoadSceneMode mode, bool async)
		{
			if (string.IsNullOrEmpty(name))
			{
				Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index -1");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.waitsForActivation = async;
			PendingLoad p = new PendingLoad { name = System.IO.Path.GetFileNameWithoutExtension(name), buildIndex = buildIndex, mode = mode, operation = op };
			op.finish = () => DoLoad(p);
			if (async)
			{
				op.Schedule();
			}
			else
			{
				pendingLoads.Add(p);
			}
			return op;
		}

		// Non-async loads happen at the end of the frame, as in Unity.
		internal static void RunPendingLoads()
		{
			while (pendingLoads.Count > 0)
			{
				PendingLoad p = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				p.operation.Complete();
			}
		}

		private static void DoLoad(PendingLoad p)
		{
			SceneData old = ActiveSceneData;
			if (p.mode == LoadSceneMode.Single)
			{
				foreach (SceneData s in scenes.ToArray())
				{
					UnloadNow(s);
				}
			}
			SceneData scene = NewScene(p.name, p.buildIndex);
			if (p.mode == LoadSceneMode.Single)
			{
				active = scene;
				Time.levelLoadTime = Time.timeValue;
			}
			Build(scene);
			if (p.mode == LoadSceneMode.Single)
			{
				activeSceneChanged?.Invoke(new Scene(old), new Scene(scene));
			}
			sceneLoaded?.Invoke(new Scene(scene), p.mode);
		}

		private static void Build(SceneData scene)
		{
			Action<Scene> builder;
			if (builders.TryGetValue(scene.name, out builder))
			{
				SceneData previous = loading;
				loading = scene;
				try
				{
					builder(new Scene(scene));
				}
				finally
				{
					loading = previous;
				}
			}
		}

		private static void UnloadNow(SceneData s)
		{
			foreach (GameObject g in s.roots.ToArray())
			{
				EngineLoop.DestroyNow(g);
			}
			s.roots.Clear();
			s.isLoaded = false;
			scenes.Remove(s);
			if (active == s)
			{
				active = null;
			}
			sceneUnloaded?.Invoke(new Scene(s));
		}

		internal static void LoadFirstScene()
		{
			SceneData s = ActiveSceneData;
			Time.levelLoadTime = Time.timeValue;
			Build(s);
			sceneLoaded?.Invoke(new Scene(s), LoadSceneMode.Single);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return UnloadSceneAsync(scene, UnloadSceneOptions.None);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName), options);
		}

		/// <summary>
		/// The options are ignored, so UnloadAllEmbeddedSceneObjects behaves like None here.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
		{
			SceneData s = scene.Data;
			if (s == null || !scenes.Contains(s))
			{
				throw new ArgumentException("Scene to unload is invalid");
			}
			if (scenes.Count <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene " + s.name + " is not supported.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.finish = () =>
			{
				if (!scenes.Contains(s))
				{
					return;
				}
				bool wasActive = active == s;
				UnloadNow(s);
				if (wasActive && scenes.Count > 0)
				{
					active = scenes[0];
					activeSceneChanged?.Invoke(new Scene(s), new Scene(active));
				}
			};
			op.Schedule();
			return op;
		}

		[Obsolete("Use UnloadSceneAsync")]
		public static bool UnloadScene(string sceneName)
		{
			return UnloadSceneAsync(sceneName) != null;
		}

		internal static void ResetAll()
		{
			scenes.Clear();
			pendingLoads.Clear();
			active = null;
			dontDestroy = null;
			loading = null;
		}
	}
}

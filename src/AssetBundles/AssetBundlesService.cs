/*
 * Loads Unity asset bundles from StreamingAssets/AssetBundles and tracks how many requests hold
 * each one. Initialize reads the manifest, which supplies bundle names and dependencies. Load
 * requests are expanded with dependencies and run on a coroutine that opens bundles one after
 * another, counting one reference per request; decreases only lower counts, and
 * UnloadUnusedAssetBundles frees bundles at zero. LoadingAssetBundles, LoadedAssetBundles and
 * LoadedAssetBundlesReferenceCount are shared by these paths: a name enters the loading list and
 * the count first, and enters LoadedAssetBundles only if the file opened. Asset lookups read only
 * loaded bundles, and bundles of an unowned DLC are skipped.
 */
namespace AssetBundles
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using UnityEngine;

	using BC.GamingPlatforms;


	using Initialization;

	public class AssetBundlesService : IAssetBundlesService, IInitializable
	{
		public bool					Initialized			{ get; private set; }
		public bool					IsLoadingAnyAssetBundle
		{
			get
			{
				// True while any LoadAssetBundleCoroutine has started and its file request is not
				// yet done.
				return LoadingAssetBundles.Count > 0;
			}
		}

		/// <summary>
		/// Names whose file load is in progress; each is removed once its request finishes, whether
		/// or not it succeeded.
		/// </summary>
		List<string>								LoadingAssetBundles				{ get; set; }
		Dictionary<string, AssetBundleData>			LoadedAssetBundles				{ get; set; }
		Dictionary<string, int>						LoadedAssetBundlesReferenceCount{ get; set; }
		/// <summary>
		/// The bundle the manifest came from, kept open while the manifest is in use.
		/// </summary>
		AssetBundle									AssetBundleManifestAssetBundle	{ get; set; }
		AssetBundleManifest							LoadedAssetBundleManifest		{ get; set; }


		public void Initialize(Action initialized)
		{
			Initialized = true;
			LoadingAssetBundles = new List<string>();
			LoadedAssetBundles = new Dictionary<string, AssetBundleData>();
			LoadedAssetBundlesReferenceCount = new Dictionary<string, int>();

			// Runs synchronously and must come before any dependency or name query, since those
			// read LoadedAssetBundleManifest.
			LoadAssetBundleManifest();

			if(initialized != null)
			{
				initialized();
			}
		}

		public void Deinitialize()
		{
			Initialized = false;
		}

		public List<string> GetAssetBundleDependencies(string assetBundleName)
		{
			// Unity's GetAllDependencies includes indirect dependencies, so one expansion covers
			// the whole chain.
			return new List<string>(LoadedAssetBundleManifest.GetAllDependencies(assetBundleName));
		}

		public void LoadAssetBundle(string assetBundleName, Action completed = null)
		{
			LoadAssetBundles(new List<string> { assetBundleName }, completed);
		}

		public void LoadAssetBundles(List<string> assetBundleNames, Action completed = null)
		{
			assetBundleNames = new List<string>(assetBundleNames);
			// Works on a copy so the caller's list isn't extended. completed fires from the
			// coroutine after all names are handled, not when this method returns.
			InsertAssetBundleDependencies(assetBundleNames);
			TryLoadAssetBundles(assetBundleNames, completed);
		}

		public void DecreaseAssetBundleReferenceCount(string assetBundleName, Action completed = null)
		{
			DecreaseAssetBundlesReferenceCount(new List<string> { assetBundleName }, completed);
		}

		public void DecreaseAssetBundlesReferenceCount(List<string> assetBundleNames, Action completed = null)
		{
			assetBundleNames = new List<string>(assetBundleNames);
			// Expands with dependencies to undo the references that LoadAssetBundles added for the
			// same names.
			InsertAssetBundleDependencies(assetBundleNames);

			foreach(string assetBundleName in assetBundleNames)
			{
				if(LoadedAssetBundlesReferenceCount.ContainsKey(assetBundleName))
				{
					LoadedAssetBundlesReferenceCount[assetBundleName]--;
				}
				else
				{
					Debug.LogError("Can't unload " + assetBundleName);
				}
			}

			if(completed != null)
			{
				completed();
			}
		}

		public void UnloadUnusedAssetBundles()
		{
			List<string> unloadedAssetBundleNames = new List<string>();
			// Bundles at zero are unloaded with Unload(true), which also destroys the objects
			// loaded from them. Entries are removed after the loop because a dictionary can't
			// change while it is being enumerated.
			foreach (var b in LoadedAssetBundles)
			{
				string assetBundleName = b.Key;
				if(LoadedAssetBundlesReferenceCount[assetBundleName] == 0)
				{
					b.Value.AssetBundle.Unload(true);
					unloadedAssetBundleNames.Add(assetBundleName);
				}
			}

			unloadedAssetBundleNames.ForEach(assetBundleName => LoadedAssetBundles.Remove(assetBundleName));
			unloadedAssetBundleNames.ForEach(assetBundleName => LoadedAssetBundlesReferenceCount.Remove(assetBundleName));
		}

		public void InsertAssetBundleDependencies(List<string> assetBundleNames)
		{
			// Walks a snapshot because the list grows inside the loop. Only the original names'
			// dependencies are looked up, which is enough because the manifest returns them all.
			List<string> nameBackup = new List<string>(assetBundleNames);
			foreach(string assetBundleName in nameBackup)
			{
				List<string> dependecies = GetAssetBundleDependencies(assetBundleName);
				foreach(string d in dependecies)
				{
					if(!assetBundleNames.Contains(d))
					{
						assetBundleNames.Add(d);
					}
				}
			}
		}

		/// <summary>
		/// Yields one frame at a time until no file load is pending, and finishes at once when
		/// nothing is loading.
		/// </summary>
		public IEnumerator WaitUntilAllBundlesLoaded()
		{
			while(IsLoadingAnyAssetBundle)
			{
				yield return null;
			}
		}

		public List<string> GetAllAssetNames(AssetBundleType bundleType)
		{
			List<string> result = new List<string>();
			// Throws KeyNotFoundException for an unmapped type; bundles that are not loaded are
			// skipped silently.
			List<string> bundles = Game.Configurations.AssetBundles.AssetBundleTypeMapping[bundleType];
			foreach(string assetBundleName in bundles)
			{
				if(IsAssetBundleLoaded(assetBundleName))
				{
					result.AddRange(LoadedAssetBundles[assetBundleName].AllAssetNames);
				}
			}
			return result;
		}

		public T LoadAsset<T>(AssetBundleType type, string name) where T : UnityEngine.Object
		{
			if(!Game.Configurations.AssetBundles.AssetBundleTypeMapping.ContainsKey(type))
			{
				Debug.LogErrorFormat("AssetBundle names mapping for type [{0}] not found.", type);
				return null;
			}

			List<string> bundles = Game.Configurations.AssetBundles.AssetBundleTypeMapping[type];
			T asset = null;

			// The loop does not stop at a match, so when several loaded bundles hold the name, the
			// one latest in the mapping provides the asset.
			foreach(string assetBundleName in bundles)
			{
				if(IsAssetBundleLoaded(assetBundleName) && LoadedAssetBundles[assetBundleName].HasAssetOfName(name))
				{
					asset = LoadedAssetBundles[assetBundleName].AssetBundle.LoadAsset<T>(name);
				}
			}

			if(asset == null)
			{
				Debug.LogErrorFormat("Missing asset of name [{0}] in bundles of type [{1}]", name, type);
			}

			return asset;
		}

		public T LoadAsset<T>(string assetBundleName, string name) where T : UnityEngine.Object
		{
			T asset = null;
			// A null or empty bundle name returns null without logging; any other miss logs an
			// error.
			if(string.IsNullOrEmpty(assetBundleName))
			{
				return asset;
			}

			if(IsAssetBundleLoaded(assetBundleName) && LoadedAssetBundles[assetBundleName].HasAssetOfName(name))
			{
				asset = LoadedAssetBundles[assetBundleName].AssetBundle.LoadAsset<T>(name);
			}

			if(asset == null)
			{
				Debug.LogErrorFormat("Missing asset of name [{0}] in bundle [{1}]", name, assetBundleName);
			}

			return asset;
		}

		public List<T> LoadAllAssets<T>(string assetBundleName) where T : UnityEngine.Object
		{
			List<T> assets = new List<T>();

			if(string.IsNullOrEmpty(assetBundleName))
			{
				return assets;
			}

			if(IsAssetBundleLoaded(assetBundleName))
			{
				// For component types, every GameObject in the bundle is loaded and all of its T
				// components are collected, so one prefab may add several entries.
				if(typeof(Component).IsAssignableFrom(typeof(T)))
				{
					var allGameObjects = LoadedAssetBundles[assetBundleName].AssetBundle.LoadAllAssets<GameObject>();
					foreach(GameObject go in allGameObjects)
					{
						assets.AddRange(go.GetComponents<T>());
					}
				}
				else
				{
					assets.AddRange(LoadedAssetBundles[assetBundleName].AssetBundle.LoadAllAssets<T>());
				}
			}

			return assets;
		}

		public bool IsAssetBundleLoaded(string assetBundleName)
		{
			return LoadedAssetBundles.ContainsKey(assetBundleName);
		}

		public bool IsLoadingAssetBundle(string assetBundleName)
		{
			return LoadingAssetBundles.Contains(assetBundleName);
		}

		public List<string> GetAllAssetBundleNames()
		{
			return new List<string>(LoadedAssetBundleManifest.GetAllAssetBundles());
		}

		private void TryLoadAssetBundles(List<string> assetBundleNames, Action completed)
		{
			Game.Coroutines.StartCoroutine(LoadAssetBundlesCoroutine(assetBundleNames, completed));
		}

		private IEnumerator LoadAssetBundlesCoroutine(List<string> assetBundleNames, Action completed)
		{		
			// Bundles are handled one at a time in list order; a new load is awaited before the
			// next name is looked at.
			foreach(string assetBundleName in assetBundleNames)
			{
 				// A DLC bundle the player doesn't own is skipped, and no count is taken for it.
 				if(!CanLoadAssetBundle(assetBundleName))
				{
					continue;
				}

				// A request for a bundle that is already open or opening adds one reference. If
				// the bundle is still opening, it waits a frame at a time until that load ends.
				if(IsLoadingAssetBundle(assetBundleName) || IsAssetBundleLoaded(assetBundleName))
				{
					LoadedAssetBundlesReferenceCount[assetBundleName] ++;
					while(IsLoadingAssetBundle(assetBundleName))
					{
						yield return null;
					}
				}
				else
				{
					// Yielding the started coroutine waits for it to finish; that coroutine adds
					// the first reference itself.
					yield return Game.Coroutines.StartCoroutine(LoadAssetBundleCoroutine(assetBundleName, null));
				}
			}

			if( completed != null)
			{
				completed();
			}
		}

		private IEnumerator LoadAssetBundleCoroutine(string assetBundleName, Action completed)
		{
			LoadingAssetBundles.Add(assetBundleName);
			// The name is registered before the async load starts. A request made meanwhile then
			// sees it in LoadingAssetBundles, increments the count and waits for this load.
			LoadedAssetBundlesReferenceCount.Add(assetBundleName, 1);

			AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(GetAssetBundlePath(assetBundleName));
			while(!assetBundleRequest.isDone)
			{
				yield return null;
			}

			// Removed before the result is checked, so waiters resume whether the load succeeded
			// or not.
			LoadingAssetBundles.Remove(assetBundleName);

			if(assetBundleRequest.assetBundle != null)
			{
				LoadedAssetBundles.Add(assetBundleName, new AssetBundleData(assetBundleName, assetBundleRequest.assetBundle));
			}
			else
			{
				// On failure the count added at the start is dropped, so the name is neither
				// loaded nor counted.
				LoadedAssetBundlesReferenceCount.Remove(assetBundleName);
			}

			if(completed != null)
			{
				completed();
			}
		}


		private string GetAssetBundlePath(string assetBundleName)
		{
 			// Example: "ui" maps to "<streamingAssetsPath>/AssetBundles/ui".
 			return string.Format("{0}/AssetBundles/{1}", Application.streamingAssetsPath, assetBundleName);
		}

		private void LoadAssetBundleManifest()
		{
			// Every file in the folder is tried as a bundle, and the first one holding an asset
			// named "AssetBundleManifest" ends the loop.
			var allManifests = Directory.GetFiles(string.Format("{0}/AssetBundles/", Application.streamingAssetsPath));

			foreach(var manifest in allManifests)
			{
				AssetBundleManifestAssetBundle = AssetBundle.LoadFromFile(manifest);
				if(AssetBundleManifestAssetBundle != null)
				{
					LoadedAssetBundleManifest = AssetBundleManifestAssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
					if(LoadedAssetBundleManifest != null)
					{
						break;
					}
					else
					{
						// A bundle without a manifest is unloaded and both fields are cleared
						// before the next file is tried; if no file matches, both stay null.
						AssetBundleManifestAssetBundle.Unload(true);
						AssetBundleManifestAssetBundle = null;
						LoadedAssetBundleManifest = null;
					}
				}
			}
		}

		private bool CanLoadAssetBundle(string assetBundleName)
		{
			string dlcName;
			// A bundle not tied to any DLC can always be loaded.
			if(!Game.DLC.TryGetAssetBundleDLCName(assetBundleName, out dlcName))
				return true;

			bool owned;
			// Loadable only when the ownership query succeeds and reports the DLC as owned; a
			// failed query counts as not owned.
			bool success  = GamingPlatformManager.InAppPurchases.IsDlcPurchased(dlcName, out owned);
			return success && owned;
		}
	}
}

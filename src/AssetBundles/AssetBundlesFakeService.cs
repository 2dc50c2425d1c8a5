/*
 * Serves the bundle service calls without opening bundle files. Loading records an AssetBundleData
 * with no AssetBundle and raises a reference count, all synchronously, and callbacks run before
 * the call returns. Asset lookups and bundle and dependency names come from an
 * AssetBundleEditorHelper created in Initialize, while LoadedAssetBundles only decides which
 * bundles count as loaded. Load and decrease calls both expand the names with their dependencies
 * first, so a bundle and its dependencies gain and lose references together.
 * UnloadUnusedAssetBundles drops entries whose count has reached zero, and Initialize must run
 * first because it creates the dictionaries and the helper.
 */
namespace AssetBundles
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	using BC.GamingPlatforms;


	using Initialization;

	public class AssetBundlesFakeService : IAssetBundlesService, IInitializable
	{
		public bool					Initialized			{ get; private set; }
		/// <summary>
		/// Loads finish inside the call, so nothing is ever pending.
		/// </summary>
		public bool					IsLoadingAnyAssetBundle
		{
			get
			{
				return false;
			}
		}

		Dictionary<string, AssetBundleData>			LoadedAssetBundles				{ get; set; }
		/// <summary>
		/// Holds a reference count for each recorded bundle. Each key in LoadedAssetBundles has an
		/// entry here, because TryLoadAssetBundles adds both together and UnloadUnusedAssetBundles
		/// removes both together.
		/// </summary>
		Dictionary<string, int>						LoadedAssetBundlesReferenceCount{ get; set; }
		AssetBundleEditorHelper						EditorHelper					{ get; set; }


		public void Initialize(Action initialized)
		{
			LoadedAssetBundles = new Dictionary<string, AssetBundleData>();
			LoadedAssetBundlesReferenceCount = new Dictionary<string, int>();
			EditorHelper = new AssetBundleEditorHelper();

			Initialized = true;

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
			// Copies the helper's cached list so callers can't add to the cache through the
			// returned list.
			return new List<string>(EditorHelper.GetAssetBundleDependencies(assetBundleName));
		}

		public void UnloadUnusedAssetBundles()
		{
			List<string> unloadedAssetBundleNames = new List<string>();
			// Names are collected first and removed after the loop, because removing from a
			// dictionary while enumerating it throws.
			foreach (var b in LoadedAssetBundles)
			{
				string assetBundleName = b.Key;
				if(LoadedAssetBundlesReferenceCount[assetBundleName] == 0)
				{
					unloadedAssetBundleNames.Add(assetBundleName);
				}
			}

			unloadedAssetBundleNames.ForEach(assetBundleName => LoadedAssetBundles.Remove(assetBundleName));
			unloadedAssetBundleNames.ForEach(assetBundleName => LoadedAssetBundlesReferenceCount.Remove(assetBundleName));
		}

		public void LoadAssetBundle(string assetBundleName, Action completed = null)
		{
			LoadAssetBundles(new List<string> { assetBundleName }, completed);
		}

		public void LoadAssetBundles(List<string> assetBundleNames, Action completed = null)
		{
			// Works on a copy so the caller's list is not extended with dependencies.
			assetBundleNames = new List<string>(assetBundleNames);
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
			// Expanding with dependencies here too means each count raised by loading the same
			// names is lowered again.
			InsertAssetBundleDependencies(assetBundleNames);

			foreach(string assetBundleName in assetBundleNames)
			{
				if(LoadedAssetBundlesReferenceCount.ContainsKey(assetBundleName))
				{
					LoadedAssetBundlesReferenceCount[assetBundleName]--;
				}
				else
				{
					// A name that was never recorded is logged and skipped; the other names are
					// still processed and completed still runs.
					Debug.LogError("Can't unload " + assetBundleName);
				}
			}

			if(completed != null)
			{
				completed();
			}
		}

		/// <summary>
		/// Extends the list in place. It walks a snapshot because adding to a list during a foreach
		/// over it throws, and only the dependencies of the names passed in are looked up. Example:
		/// ["ui"], where ui depends on "common", becomes ["ui", "common"], and "common" is not
		/// added again if it is already listed.
		/// </summary>
		public void InsertAssetBundleDependencies(List<string> assetBundleNames)
		{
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

		public IEnumerator WaitUntilAllBundlesLoaded()
		{
			yield break;
		}

		public List<string> GetAllAssetNames(AssetBundleType bundleType)
		{
			List<string> result = new List<string>();
			// The indexer throws KeyNotFoundException if the type has no mapping, whereas
			// LoadAsset checks for this first.
			List<string> bundles = Game.Configurations.AssetBundles.AssetBundleTypeMapping[bundleType];
			foreach(string assetBundleName in bundles)
			{
				if(IsAssetBundleLoaded(assetBundleName))
				{
					if(EditorHelper != null)
					{
						result.AddRange(EditorHelper.GetAllAssetsNames(assetBundleName));
					}
					else
					{
						result.AddRange(LoadedAssetBundles[assetBundleName].AllAssetNames);
					}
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

			// Returns from the first loaded bundle, in mapping order, that holds the name.
			foreach(string assetBundleName in bundles)
			{
				if(IsAssetBundleLoaded(assetBundleName) && EditorHelper.HasAssetInAssetBundle(assetBundleName, name))
				{
					return EditorHelper.LoadAsset<T>(assetBundleName, name);
				}
			}

			Debug.LogErrorFormat("Couldn't find asset [{0}] in asset bundles of type [{1}]", name, type);

			return null;
		}

		public T LoadAsset<T>(string assetBundleName, string name) where T : UnityEngine.Object
		{
			// Does not check whether the bundle is recorded as loaded; only the helper's name
			// cache decides.
			if(EditorHelper.HasAssetInAssetBundle(assetBundleName, name))
			{
				return EditorHelper.LoadAsset<T>(assetBundleName, name);
			}

			Debug.LogErrorFormat("Couldn't find asset [{0}] in asset bundle [{1}]", name, assetBundleName);

			return null;
		}

		public List<T> LoadAllAssets<T>(string assetBundleName) where T : UnityEngine.Object
		{
			return EditorHelper.LoadAll<T>(assetBundleName);
		}

		public bool IsAssetBundleLoaded(string assetBundleName)
		{
			return LoadedAssetBundles.ContainsKey(assetBundleName);
		}

		public bool IsLoadingAssetBundle(string assetBundleName)
		{
			return false;
		}

		public List<string> GetAllAssetBundleNames()
		{
			return new List<string>(EditorHelper.GetAllAssetBundleNames());
		}

		private void TryLoadAssetBundles(List<string> assetBundleNames, Action completed)
		{
			foreach(string assetBundleName in assetBundleNames)
			{
				if(!IsAssetBundleLoaded(assetBundleName))
				{
					// No real bundle is opened, so the data holds a null AssetBundle. A new entry
					// starts at one reference and each repeat adds one. Example: loading "ui"
					// twice gives a count of 2, so UnloadUnusedAssetBundles keeps it until two
					// decreases.
					LoadedAssetBundles.Add(assetBundleName, new AssetBundleData(assetBundleName, null));
					LoadedAssetBundlesReferenceCount.Add(assetBundleName, 1);
				}
				else
				{
					LoadedAssetBundlesReferenceCount[assetBundleName] ++;
				}
			}

			if(completed != null)
			{
				completed();
			}
		}
	}
}

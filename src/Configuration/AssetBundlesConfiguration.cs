/*
 * Collects asset bundle lists from each AssetBundlesConfigurationNode held by Game.Configurations
 * and merges them into lookup tables, then loads the always-loaded bundles. Initialize rebuilds
 * all tables and reads the nodes in collection order. It lets Game.AssetBundles add dependencies
 * to the always-loaded list, and it reports completion only once that load finishes. The public
 * getters answer scene and content ID queries from the merged tables and return copies of the
 * stored lists.
 */
using Initialization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
	public class AssetBundlesConfiguration : IInitializable
	{
		/// <summary>
		/// Set to true only inside the load callback, so it stays false while the always-loaded
		/// bundles are still loading.
		/// </summary>
		public bool Initialized { get; private set; }

		[RequireUniqueValues]
		public List<string> AlwaysLoadedAssetBundleNames { get; private set; }
		public Dictionary<AssetBundleType, List<string>> AssetBundleTypeMapping { get; private set; }

		private Dictionary<string, SceneDataContainer> SceneDataContainerCollection { get; set; }
		private Dictionary<string, List<string>> ContentIDAssetBundles { get; set; }

		//
		//	This class must be initialized after AssetBundlesConfigurationNodes.
		//

		public void Initialize(Action initialized)
		{
			// Every collection is recreated here, so calling Initialize again discards previously
			// merged data instead of appending to it.
			AlwaysLoadedAssetBundleNames = new List<string>();
			SceneDataContainerCollection = new Dictionary<string, SceneDataContainer>();
			AssetBundleTypeMapping = new Dictionary<AssetBundleType, List<string>>();
			ContentIDAssetBundles = new Dictionary<string, List<string>>();

			// Seeding a list for each enum value gives the mapping a key for every defined
			// AssetBundleType, even one that no node mentions. This is why the ContainsKey check
			// in FetchAssetBundleMappingData accepts every defined value.
			foreach (AssetBundleType assetBundleType in Enum.GetValues(typeof(AssetBundleType)))
			{
				AssetBundleTypeMapping.Add(assetBundleType, new List<string>());
			}

			TryFetchDataFromConfigurationNodes();

			// The same list instance goes to the dependency step and then to LoadAssetBundles, so
			// any names that step adds to it are loaded too.
			UpdateAlwaysLoadedAssetBundlesByDependencies();

            Game.AssetBundles.LoadAssetBundles(AlwaysLoadedAssetBundleNames, () =>
			{
				Initialized = true;
				initialized?.Invoke();
			});
		}

		public void Deinitialize()
		{
			//ignored
		}

		public List<string> GetAssetBundleNamesForScene(string sceneName)
		{
			if (SceneDataContainerCollection.ContainsKey(sceneName))
			{
				// A copy is returned so callers can change the result without altering the stored
				// scene data; an unknown scene gives an empty list.
				return new List<string>(SceneDataContainerCollection[sceneName].AssetBundleNames);
			}

			return new List<string>();
		}

		public List<string> GetContentIDs()
		{
			return ContentIDAssetBundles.Keys.ToList();
		}

		public List<string> GetAssetBundleNamesForContentID(string contentID)
		{
			if (ContentIDAssetBundles.ContainsKey(contentID))
			{
				return new List<string>(ContentIDAssetBundles[contentID]);
			}

			return new List<string>();
		}

		/// <summary>
		/// Results are concatenated without removing repeats: if A maps to [x, y] and B maps to
		/// [y], the list for [A, B] is [x, y, y].
		/// </summary>
		public List<string> GetAssetBundleNamesForContentIDCollection(List<string> contentIDCollection)
		{
			List<string> assetBundleNames = new List<string>();

			foreach (string contentID in contentIDCollection)
			{
				assetBundleNames.AddRange(GetAssetBundleNamesForContentID(contentID));
			}
			return assetBundleNames;
		}

		private void TryFetchDataFromConfigurationNodes()
		{
			List<AssetBundlesConfigurationNode> configurationNodes = Game.Configurations.ConfigurationNodesCollection.GetNodes<AssetBundlesConfigurationNode>();

			for (int i = 0; i < configurationNodes.Count; i++)
			{
				FetchDataFromAssetBundlesConfigurationNode(configurationNodes[i]);
			}
		}

		private void FetchDataFromAssetBundlesConfigurationNode(AssetBundlesConfigurationNode configurationNode)
		{
			FetchAlwaysLoadedAssetBundlesNames(configurationNode.AlwaysLoadedAssetBundles);
			FetchSceneAssetBundleData(configurationNode.SceneAssetBundleDataCollection);
			FetchAssetBundleMappingData(configurationNode.AssetBundleMappingDataCollection);
			FetchContentIDAssetBundleData(configurationNode.ContentAssetBundleDataCollection);
		}

		/// <summary>
		/// Names keep the order in which they are first seen across all nodes, and a name already
		/// added from an earlier node is skipped.
		/// </summary>
		private void FetchAlwaysLoadedAssetBundlesNames(List<string> assetBundleNames)
		{
			for (int i = 0; i < assetBundleNames.Count; i++)
			{
				if (!AlwaysLoadedAssetBundleNames.Contains(assetBundleNames[i]))
				{
					AlwaysLoadedAssetBundleNames.Add(assetBundleNames[i]);
				}
			}
		}

		private void FetchSceneAssetBundleData(List<SceneAssetBundleConfigurationData> collection)
		{
			for (int i = 0; i < collection.Count; i++)
			{
				FetchDataFromSingleSceneAssetBundleData(collection[i]);
			}
		}

		/// <summary>
		/// Entries for the same scene from several nodes are merged into one container, which
		/// ignores names it already holds.
		/// </summary>
		private void FetchDataFromSingleSceneAssetBundleData(SceneAssetBundleConfigurationData data)
		{
			string sceneName = data.SceneName;

			if (!SceneDataContainerCollection.ContainsKey(sceneName))
			{
				SceneDataContainerCollection.Add(sceneName, new SceneDataContainer());
			}

			SceneDataContainer sceneData = SceneDataContainerCollection[sceneName];

			for (int i = 0; i < data.RequiredAssetBundleNames.Count; i++)
			{
				sceneData.AddAssetBundleName(data.RequiredAssetBundleNames[i]);
			}
		}

		private void FetchAssetBundleMappingData(List<AssetBundleMappingConfigurationData> collection)
		{
			foreach (AssetBundleMappingConfigurationData data in collection)
			{
				// Unlike the other tables, this one keeps repeats, so a bundle listed twice for
				// one type is stored twice. An enum value outside the defined set fails the check
				// and is skipped.
				if (AssetBundleTypeMapping.ContainsKey(data.AssetBundleType))
				{
					AssetBundleTypeMapping[data.AssetBundleType].Add(data.AssetBundleName);
				}
			}
		}

		private void FetchContentIDAssetBundleData(List<ContentAssetBundleConfigurationData> collection)
		{
			foreach (ContentAssetBundleConfigurationData data in collection)
			{
				string contentID = data.ContentID;

				// Content IDs from different nodes are merged the same way as scenes, with
				// repeated bundle names dropped.
				if (!ContentIDAssetBundles.ContainsKey(contentID))
				{
					ContentIDAssetBundles.Add(contentID, new List<string>());
				}

				List<string> assetBundleNames = ContentIDAssetBundles[contentID];

				for (int i = 0; i < data.RequiredAssetBundleNames.Count; i++)
				{
					if (!assetBundleNames.Contains(data.RequiredAssetBundleNames[i]))
					{
						assetBundleNames.Add(data.RequiredAssetBundleNames[i]);
					}
				}
			}
		}

		private void UpdateAlwaysLoadedAssetBundlesByDependencies()
		{
            Game.AssetBundles.InsertAssetBundleDependencies(AlwaysLoadedAssetBundleNames);
		}

		private void LogAlwaysLoadedAssetBundlesInfo()
		{
			string message = "Always loaded AssetBundles:\n";

			foreach (var bundleName in AlwaysLoadedAssetBundleNames)
			{
				message += bundleName + "\n";
			}

			Debug.Log(message);
		}

		/// <summary>
		/// Holds the distinct bundle names required by one scene, in insertion order.
		/// </summary>
		private class SceneDataContainer
		{
			public string SceneName { get; private set; }
			public List<string> AssetBundleNames { get; private set; }

			public SceneDataContainer()
			{
				AssetBundleNames = new List<string>();
			}

			public void AddAssetBundleName(string assetBundleName)
			{
				if (!AssetBundleNames.Contains(assetBundleName))
				{
					AssetBundleNames.Add(assetBundleName);
				}
			}
		}
	}
}

/*
 * Keeps every kitchen's KitchenData keyed by ID, plus the IDs sorted by OrderForKitchenIdsList.
 * Both are built when the subsystem calls the CustomInitialize method with the nodes collection.
 * Lookup methods search by ID, scene name or supported game mode.
 */
using Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Configuration
{
	public class KitchensConfiguration
	{
		/// <summary>
		/// The class has no default source type, so the node type is named here.
		/// </summary>
		[PropertyInitialize(SourceObjectType = typeof(GeneralKitchensConfigurationNode))]
		public string DefaultKitchenId { get; private set; }

		[RequireUniqueValues]
		public List<string> AllKitchensIds { get; private set; }
		private Dictionary<string, KitchenData> KitchensDataDictionary { get; set; }

		/// <summary>
		/// Unknown IDs return null; every lookup needs Initialize to have run first.
		/// </summary>
		public KitchenData GetKitchenData(string kitchenId)
		{
			KitchenData kitchenData = null;
			if (KitchensDataDictionary.TryGetValue(kitchenId, out kitchenData))
			{
				return kitchenData;
			}
			return null;
		}

		public KitchenData GetKitchenDataByKitchenName(string kitchenName)
		{
			try
			{
				// When no kitchen uses that scene name, Find returns a default pair whose Value is
				// null, so null comes back without logging.
				KeyValuePair<string, KitchenData> keyValue = KitchensDataDictionary.ToList().Find(x => x.Value.KitchenSceneName == kitchenName);
				return keyValue.Value;
			}
			catch(ArgumentException e)
			{
				UnityEngine.Debug.LogError($"Can't find kitchen with name: {kitchenName} {e.Message}");
				return null;
			}
			catch
			{
				UnityEngine.Debug.LogError("KitchenDataDictionary isn't loaded");
				return null;
			}
			
		}

		public string[] GetAllKitchenIDsWithGameMode(GameState gameType)
		{
			// The result keeps the order of AllKitchensIds. The indexer finds every key because
			// the IDs come from this same dictionary.
			return AllKitchensIds.FindAll(x => KitchensDataDictionary[x].GetGameModeData(gameType) != null).ToArray();
		}

		public string GetKitchenIDByGameMode(GameState gameType)
		{
			var kitchenIDs = GetAllKitchenIDsWithGameMode(gameType);

			// Never returns null: when no kitchen has the mode, the result is an empty string.
			return kitchenIDs.FirstOrDefault() ?? string.Empty;
		}

		[CustomInitialize]
		private void Initialize(ConfigurationNodesCollection configurationNodesCollection)
		{
			KitchensDataDictionary = new Dictionary<string, KitchenData>();

			TryFetchDataFromConfigurationNodes(configurationNodesCollection);

			// Example: kitchens A, B and C with orders 2, 0 and 1 give B, C, A. OrderBy is stable,
			// so kitchens with equal orders keep their enumeration order.
			var allKitchenIdsFromOrdered = KitchensDataDictionary.Values.OrderBy(k => k.OrderForKitchenIdsList).Select(k => k.ID);

			AllKitchensIds = new List<string>(allKitchenIdsFromOrdered);
		}

		private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
		{
			var kitchensConfigurationNodes = configurationNodesCollection.GetNodes<KitchensConfigurationNode>();
			var localizationKitchenNodes = configurationNodesCollection.GetNodes<GeneralKitchensConfigurationNode>();

			for (int i = 0; i < kitchensConfigurationNodes.Count; i++)
			{
				FetchDataFromKitchensConfigurationNode(kitchensConfigurationNodes[i]);
			}
		}

		private void FetchDataFromKitchensConfigurationNode(KitchensConfigurationNode configurationNode)
		{
			for (int k = 0; k < configurationNode.KitchensDataCollection.Count; k++)
			{
				var kitchenData = configurationNode.KitchensDataCollection[k];
				// A duplicate ID throws here. The subsystem catches and logs the exception, and
				// AllKitchensIds is then never assigned.
				KitchensDataDictionary.Add(kitchenData.ID, kitchenData);
			}
		}
	}
}

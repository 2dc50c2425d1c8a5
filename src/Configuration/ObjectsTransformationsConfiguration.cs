/*
 * Gathers object-transformation entries from configuration nodes, grouped by effect id, and
 * reports the asset ids of each kind minus the ids locked in configuration. Initialize is marked
 * CustomInitialize. It creates the dictionary and then appends the entries of every
 * ObjectsTransformationsConfigurationNode to the list for that node's ID, so nodes that share an
 * ID merge into one list. The id lists are filled by ListAggregatePropertyInitializer, which
 * appends each source's elements to the existing list. The transformation lookups read a
 * dictionary that only Initialize creates, so Initialize must run first.
 */
namespace Configuration
{
	using System;
	using System.Collections.Generic;
	using AssetBundles;
	using LanleTix;

	/// <summary>Configuration for all objects transformations, including list of product groups locked at configuration node level</summary>
	[PropertyInitializeDefaultType(typeof(GeneralObjectsTransformationsConfigurationNode))]
	public class ObjectsTransformationsConfiguration
	{
		#region Fields
		#endregion

		#region Properties
		/// <summary>
		/// The aggregate initializer appends every element of a source list to this one instead of
		/// replacing it, so ids from several sources add up and duplicates are kept.
		/// </summary>
		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		public List<int> ToolsToDiscardInTransformation { get; set; } = new List<int>();

		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		public List<int> MovablesToDiscardInTransformation { get; set; } = new List<int>();

		/// <summary>Contains dictionary where key is the transformation effect id and list of objects transformations data for given id</summary>
		private Dictionary<string, List<ObjectsTransformationConfigurationData>> TransformationsCollection { get; set; }

		/// <summary>
		/// Ids here are removed from the product list built by GetAllAvailableProductsIDs; the
		/// three lists below do the same for containers, tools and dummy movables.
		/// </summary>
		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		private List<int> LockedProductsIDs { get; set; } = new List<int>();

		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		private List<int> LockedContainersIDs { get; set; } = new List<int>();

		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		private List<int> LockedToolsIDs { get; set; } = new List<int>();

		[PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
		private List<int> LockedDummyMovablesIDs { get; set; } = new List<int>();
		#endregion

		#region Methods
		/// <param name="id">Effect id for objects transformation</param>
		/// <summary>Returns list of objects transformations for given effect id</summary>
		public List<ObjectsTransformationConfigurationData> GetTransformations(string id)
		{
			List<ObjectsTransformationConfigurationData> transformationsCollection;

			// On a hit the stored list itself is returned, so a caller that changes it changes the
			// configuration; an unknown id gets a new empty list.
			if(TransformationsCollection.TryGetValue(id, out transformationsCollection))
			{
				return transformationsCollection;
			}

			return new List<ObjectsTransformationConfigurationData>();
		}

		/// <param name="id">Effect id for objects transformation</param>
		/// <summary>Returns list of objects transformations for given effect id sorted in descending order</summary>
		public List<ObjectsTransformationConfigurationData> GetTransformationsDescendingOrder(string id)
		{
			List<ObjectsTransformationConfigurationData> transformationsCollection;

			if(TransformationsCollection.TryGetValue(id, out transformationsCollection))
			{
				// Copying first keeps the sort from reordering the stored list that
				// GetTransformations hands out.
				List<ObjectsTransformationConfigurationData> result = new List<ObjectsTransformationConfigurationData>(transformationsCollection);

				// List.Sort is not stable, so entries the comparer ranks equal can end up in any
				// relative order.
				result.Sort(ObjectsTransformationConfigurationData.SourceObjectsIDCountDescendingComparer);

				return result;
			}

			return new List<ObjectsTransformationConfigurationData>();
		}

		/// <summary>Returns id collection of all available products, excluding locked products</summary>
		public List<int> GetAllAvailableProductsIDs()
		{
			List<int> result = new List<int>(TemporalSingleton<ProductsManager>.Me.GetAvailableProductsIDs());

			// List.Remove drops only the first match, so available [3, 5, 3] with locked [3]
			// leaves [5, 3].
			LockedProductsIDs.ForEach(ID => result.Remove(ID));

			return result;
		}

		/// <summary>Returns id collection of all available containers, excluding locked containers</summary>
		public List<int> GetAllAvailableContainersIDs()
		{
			// Asset names that are not integers are dropped during conversion, so names "12" and
			// "crate" yield [12].
			List<int> result =	new List<int>(ConvertStringListToIntegersList(Game.AssetBundles.GetAllAssetNames(AssetBundleType.CONTAINERS)));

			LockedContainersIDs.ForEach(ID => result.Remove(ID));

			return result;
		}

		/// <summary>Returns id collection of all available tools, excluding locked tools</summary>
		public List<int> GetAllAvailableToolsIDs()
		{
			List<int> result =	new List<int>(ConvertStringListToIntegersList(Game.AssetBundles.GetAllAssetNames(AssetBundleType.TOOLS)));

			LockedToolsIDs.ForEach(ID => result.Remove(ID));

			return result;
		}

		/// <summary>Returns id collection of all available dummy movables, excluding locked dummy movables</summary>
		public List<int> GetAllAvailableDummyMovablesIDs()
		{
			List<int> result =	new List<int>(ConvertStringListToIntegersList(Game.AssetBundles.GetAllAssetNames(AssetBundleType.DUMMY)));

			LockedDummyMovablesIDs.ForEach(ID => result.Remove(ID));

			return result;
		}
		#endregion

		#region Class Implementation
		[CustomInitialize]
		private void Initialize(ConfigurationNodesCollection configurationNodesCollection)
		{
			// Starting from a new dictionary means a second Initialize does not add its entries
			// onto those of the first.
			TransformationsCollection = new Dictionary<string, List<ObjectsTransformationConfigurationData>>();

			TryFetchDataFromConfigurationNodes(configurationNodesCollection);
		}

		private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
		{
			List<ObjectsTransformationsConfigurationNode> objectsTransformationsConfigurationNodeList = configurationNodesCollection.GetNodes<ObjectsTransformationsConfigurationNode>();

			for(int i = 0; i < objectsTransformationsConfigurationNodeList.Count; i++)
			{
				FetchDataFromSingleNode(objectsTransformationsConfigurationNodeList[i]);
			}
		}

		private void FetchDataFromSingleNode(ObjectsTransformationsConfigurationNode configurationNode)
		{
			List<ObjectsTransformationConfigurationData> objectsTransformationsConfigurationDataCollection = null;

			// The first node with an ID creates its list and later nodes append to it: two nodes
			// with ID "a" holding 2 and 3 entries give one list of 5, in node order.
			if(!TransformationsCollection.ContainsKey(configurationNode.ID))
			{
				objectsTransformationsConfigurationDataCollection = new List<ObjectsTransformationConfigurationData>();

				TransformationsCollection.Add(configurationNode.ID, objectsTransformationsConfigurationDataCollection);
			}
			else
			{
				objectsTransformationsConfigurationDataCollection = TransformationsCollection[configurationNode.ID];
			}

			foreach(ObjectsTransformationConfigurationData objectsTransformationsConfigurationData in configurationNode.TransformationsCollection)
			{
				objectsTransformationsConfigurationDataCollection.Add(objectsTransformationsConfigurationData);
			}
		}

		private List<int> ConvertStringListToIntegersList(List<string> stringCollection)
		{
			List<int> result = new List<int>();

			foreach (string element in stringCollection)
			{
				// Names that fail to parse are skipped without error rather than stopping the
				// conversion.
				if (Int32.TryParse(element, out var parsedValue))
				{
					result.Add(parsedValue);
				}
			}

			return result;
		}
		#endregion
	}
}

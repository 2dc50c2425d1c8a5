namespace Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using AssetBundles;
	using UnityEngine;
	using UnityEngine.Assertions;
	using LanleTix;

	/// <summary>Configuration for all products available in the game</summary>
	public class ProductsConfiguration
	{
		#region Fields
		#endregion

		#region Properties
		/// <summary>
		/// An id may appear in several collections; the first collection that contains it is the
		/// one used.
		/// </summary>
		public class ProductsCollection
		{
			public List<int> ProductsIDs { get; private set; }

			public ProductsCollection(List<int> productsIDs)
			{
				ProductsIDs = new List<int>(productsIDs);
			}

			public bool Contains(int id)
			{
				return ProductsIDs.Contains(id);
			}
		}

		[RequireUniqueValues]
		public List<ProductGroup> AllProducts { get; private set; }

		[RequireUniqueValues]
		public IReadOnlyList<int> UnlockedAtStartProductsIDs { get; private set; }

		private Dictionary<string, List<ProductGroup>> ContentIDGroupedProducts { get; set; }

		[RequireUniqueValues]
		private List<ProductsCollection> ConnectedProductsIDs { get; set; }

		private Dictionary<string, List<ProductsCategory>> ProductCategoriesByContentID { get; set; }

		private ConfigurationNodesCollection ConfigurationNodesCollection { get; set; }

		/// <summary>
		/// Held until the asset bundles finish loading, then invoked once and cleared.
		/// </summary>
		private Action InitializedCallbackToInvoke { get; set; }

		/// <summary>
		/// With given data, constructs a tree-like structure to represent product categories.
		/// </summary>
		public ProductGroupHierarchy ProductGroupHierarchy { get; private set; }
		#endregion

        #region Methods
        /// <param name="configurationNodesCollection">Collection of configuration nodes inside which given configuration exist</param>
        /// <param name="initialized">Action that will be invoked when configuration is initialized</param>
        /// <summary>Initialize the configuration by loading data from configuration nodes</summary>
        [CustomInitializeAsync]
		public void Initialize(ConfigurationNodesCollection configurationNodesCollection, Action initialized)
		{
			// The nodes are kept because the load callback reads them again later.
			ConfigurationNodesCollection = configurationNodesCollection;
			InitializedCallbackToInvoke = initialized;

			AllProducts = new List<ProductGroup>();
			ContentIDGroupedProducts = new Dictionary<string, List<ProductGroup>>();
			ConnectedProductsIDs = new List<ProductsCollection>();
			ProductCategoriesByContentID = new Dictionary<string, List<ProductsCategory>>();

			TryFetchDataFromConfigurationNodes();

			// The load in TryFetchDataFromConfigurationNodes may still be pending, so AllProducts
			// can be empty at this point; the hierarchy is built again once the products have
			// loaded.
			ProductGroupHierarchy = ProductGroupHelpers.BuildHierarchy(AllProducts);
		}

		/// <param name="contentID">Identifier of the content, for which the products groups should be returned</param>
		/// <summary>Returns all product groups associated with given identifier of content</summary>
		public List<ProductGroup> GetProductGroupsByContentID(string contentID)
		{
			List<ProductGroup> result = new List<ProductGroup>();

			List<ProductGroup> productCategoriesCollection = null;
			// A copy is returned, so callers may change the result without affecting the stored
			// groups.
			if(ContentIDGroupedProducts.TryGetValue(contentID, out productCategoriesCollection))
			{
				result.AddRange(productCategoriesCollection);
			}

			return result;
		}

		/// <param name="contentIdCollection">Identifiers of the contents, for which all products groups should be returned</param>
		/// <summary>Returns all product categories associated with all given contents</summary>
		public List<ProductsCategory> GetProductsCategoriesByContent(List<string> contentIdCollection)
		{
			List<ProductsCategory> result = new List<ProductsCategory>(); 

			foreach (string contentId in contentIdCollection)
			{
				result.AddRange(GetProductsCategoriesByContentID(contentId));
			}

			return result;
		}

		public List<string> GetProductCategoriesContentIDs()
		{
			return ProductCategoriesByContentID.Keys.ToList();
		}

		/// <param name="contentID">Identifier of the content, for which the products groups should be returned</param>
		/// <summary>Returns all product groups associated with given identifier of content</summary>
		public IReadOnlyList<ProductGroup> GetProductsByContentID(string contentID)
		{
			// Unlike GetProductGroupsByContentID, this returns null for an unknown id and exposes
			// the stored list.
			ContentIDGroupedProducts.TryGetValue(contentID, out var products);

			return products;
		}

		/// <param name="contentID">Identifier of the content, for which the products categories should be returned</param>
		/// <summary>Returns all product categories associated with given identifier of content</summary>
		public List<ProductsCategory> GetProductsCategoriesByContentID(string contentID)
		{
			List<ProductsCategory> productCategoriesCollection = new List<ProductsCategory>();
			// Unknown content ids return an empty list.
			if (!ProductCategoriesByContentID.TryGetValue(contentID, out productCategoriesCollection))
			{
				productCategoriesCollection = new List<ProductsCategory>();
			}

			return productCategoriesCollection;
		}
		
		/// <param name="contentID">Identifier of the content, for which the products categories should be returned</param>
		/// <param name="categoryName">Name of the category</param>
		/// <summary>Gets category by its contentID and its name </summary>
		public ProductsCategory GetProductsCategory(string contentID, string categoryName)
		{
			var productsCategories = GetProductsCategoriesByContentID(contentID);

			return productsCategories.FirstOrDefault(c => c.GroupName == categoryName);
		}

		public List<string> GetProductCategories(int productID, List<string> contentIDs)
		{
			List<string> productCategories = new List<string>();

			foreach (var contentID in contentIDs)
			{
				productCategories.AddRange(GetProductCategories(productID, contentID));
			}
			
			// A category named in several contents appears only once.
			return productCategories.Distinct().ToList();
		}

		public List<string> GetProductCategories(int productId, string contentID)
		{
			List<string> productCategories = new List<string>();

			if (ProductCategoriesByContentID.TryGetValue(contentID, out var categories))
			{
				foreach (var category in categories)
				{
					if (category.ProductsIDs.Contains(productId))
					{
						productCategories.Add(category.GroupName);
					}
				}
			}

			return productCategories;
		}

		/// <param name="contentIDCollection">List of identifiers of the contents, for which the products groups should be returned</param>
		/// <summary>Returns all product groups for given content identifiers</summary>
		public List<ProductGroup> GetProductGroupsByContentID(List<string> contentIDCollection)
		{
			List<ProductGroup> result = new List<ProductGroup>();

			for(int i = 0; i < contentIDCollection.Count; i++)
			{
				result.AddRange(GetProductGroupsByContentID(contentIDCollection[i]));
			}

			return result;
		}

		/// <param name="sourceProductID">Identifier of the source product for which connected products should be returned</param>
		/// <summary>Returns list of connected products for given product identifier</summary>
		public List<int> GetConnectedProducts(int sourceProductID)
		{
			for(int i = 0; i < ConnectedProductsIDs.Count; i++)
			{
				if(ConnectedProductsIDs[i].Contains(sourceProductID))
				{
					return new List<int>(ConnectedProductsIDs[i].ProductsIDs);
				}
			}

			return new List<int>();
		}
		#endregion

		#region Class Implementation
		public ProductGroup GetProductByID(int id)
		{
			var product = AllProducts.Find(x => x.id == id);
			// Uses Unity's object bool conversion, so destroyed assets are treated as missing too.
			if (!product)
			{
				Debug.LogError("Couldn't find ProductGroup with id: " + id);
				return null;
			}

			return product;
		}
		
		private void TryFetchDataFromConfigurationNodes()
		{
			List<ProductsConfigurationNode> productsConfigurationNodeList = ConfigurationNodesCollection.GetNodes<ProductsConfigurationNode>();

			List<string> assetBundleNames = new List<string>();
			List<int> unlockedAtStartProductsIDs = new List<int>();

			for(int i = 0; i < productsConfigurationNodeList.Count; i++)
			{
				ProductsConfigurationNode productsConfigurationNode = productsConfigurationNodeList[i];

				assetBundleNames.Add(productsConfigurationNode.ProductsAssetBundleName);
				unlockedAtStartProductsIDs.AddRange(productsConfigurationNode.UnlockedAtStartProductsIDs);

				foreach (var connectedData in productsConfigurationNode.ConnectedProductsDataColection)
				{
					ConnectedProductsIDs.Add(new ProductsCollection(connectedData.ConnectedProductsIDs));
				}
			}

			// Ids from all nodes are concatenated in node order, and duplicates are not removed.
			UnlockedAtStartProductsIDs = unlockedAtStartProductsIDs;

			// Continues in ProductsAssetBundlesLoaded once every bundle is loaded; categories
			// below are filled in synchronously before that.
			Game.AssetBundles.LoadAssetBundles(assetBundleNames, ProductsAssetBundlesLoaded);

			var configurationNodes = ConfigurationNodesCollection.GetNodes<ProductsGroupsCategoriesConfigurationNode>();
			for (int i = 0; i < configurationNodes.Count; i++)
			{
				List<ProductsCategory> contentIDProductsCategories = configurationNodes[i].GetCategories();

				// Categories from a later node with the same content id are appended to the first
				// node's list, which is owned from then on.
				if (ProductCategoriesByContentID.TryAdd(configurationNodes[i].ContentID, contentIDProductsCategories) == false)
				{
					ProductCategoriesByContentID[configurationNodes[i].ContentID].AddRange(contentIDProductsCategories);
				}
			}
		}

		private void ProductsAssetBundlesLoaded()
		{
			List<ProductsConfigurationNode> productsConfigurationNodeList = ConfigurationNodesCollection.GetNodes<ProductsConfigurationNode>();

			for(int i = 0; i < productsConfigurationNodeList.Count; i++)
			{
				FetchDataFromAssetBundlesConfigurationNode(productsConfigurationNodeList[i]);
			}

			// Grouping comes first and AllProducts is then built in dictionary order, not in node
			// order.
			foreach (var productGroups in ContentIDGroupedProducts)
			{
				AllProducts.AddRange(productGroups.Value);
			}

			ProductGroupHierarchy = ProductGroupHelpers.BuildHierarchy(AllProducts);

			// Cleared after the call so a repeated load callback cannot start initialization
			// twice.
			InitializedCallbackToInvoke();
			InitializedCallbackToInvoke = null;
		}

		private void FetchDataFromAssetBundlesConfigurationNode(ProductsConfigurationNode configurationNode)
		{
			if(!ContentIDGroupedProducts.ContainsKey(configurationNode.ContentID))
			{
				ContentIDGroupedProducts.Add(configurationNode.ContentID, new List<ProductGroup>());
			}

			ContentIDGroupedProducts[configurationNode.ContentID].AddRange(Game.AssetBundles.LoadAllAssets<ProductGroup>(configurationNode.ProductsAssetBundleName));
		}
		#endregion
	}
}

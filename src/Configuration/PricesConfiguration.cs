/*
 * Resolves shop prices for assets and turns a price entry into the cost object it stands for.
 * GetPriceData returns null when no entry has the requested bundle type. Otherwise it searches
 * only the entries that list the current kitchen, taken from GameManager or else the default
 * kitchen id. GetContent loads the asset named by the entry's id.
 */
namespace Configuration
{
	using System.Linq;
	using AssetBundles;
	using UnityEngine;
	using LanleTix;

	/// <summary>Configuration for prices of all assets available in the shop</summary>
	[PropertyInitializeDefaultType(typeof(PricesConfigurationNode))]
	public class PricesConfiguration
	{
		#region Fields
		#endregion

		#region Properties
		[PropertyInitialize]
		public PricesConfigurationData PricesConfigurationData { get; private set; }
		#endregion

		#region Methods
		public float GetPrice(int id, AssetBundleType assetBundleType)
		{
			// A missing entry prices at 0, which looks the same as a free item.
			return GetPriceData(id, assetBundleType)?.Price ?? 0;
		}
		
		public PricesConfigurationData.PriceData GetPriceData(int id, AssetBundleType assetBundleType)
		{
			if (!PricesConfigurationData.PriceDataCollection.Where(value => value.AssetBundleType == assetBundleType).Any())
			{
				return null;
			}

			var currentKitchenId = Singleton<GameManager>.Me?.KitchenID ?? Game.Configurations.Common.Kitchens.DefaultKitchenId;
			return PricesConfigurationData.GetPriceDataCollection(currentKitchenId)
				.Find(value => value.AssetBundleType == assetBundleType && value.Id == id);
		}

		public ICost GetContent(PricesConfigurationData.PriceData priceData)
		{
			if (priceData.AssetBundleType == AssetBundleType.VIRTUAL)
			{
				// Virtual entries load a ShopVirtualItem asset instead of a GameObject.
				var virtualItem = Game.AssetBundles.LoadAsset<ShopVirtualItem>(priceData.AssetBundleType, priceData.Id.ToString());
				return virtualItem;
			}

			var asset = Game.AssetBundles.LoadAsset<GameObject>(priceData.AssetBundleType, priceData.Id.ToString());
			if (asset != null)
			{
				var cost = asset.GetComponent<ICost>();
				if (cost != null)
				{
					// Other ICost components, or no component at all, fall through to the product
					// group with the same id.
					if(cost is Container || cost is Tool || cost is DummyMovable)
					{
						return cost;	
					}
				}

				return TemporalSingleton<ProductsManager>.Me.GetProductGroup(priceData.Id);
			}

			return null;
		}

		public T GetContent<T>(PricesConfigurationData.PriceData priceData) where T : class
		{
			return GetContent(priceData) as T;
		}	
		#endregion

		#region Class Implementation
		#endregion
	}
}

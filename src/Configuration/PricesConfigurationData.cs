/*
 * Holds the serialized price table, where each PriceData row ties an asset id and bundle type to a
 * price, shop tab, kitchen ids, shop order and required DLC. The outer class filters rows by
 * kitchen id, shop tab or both. The Filter methods return lazy queries that run when enumerated,
 * while GetPriceDataCollection materializes them into lists. Row names are localized through a key
 * built from the bundle type's prefix and the id.
 */
namespace Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
    using UnityEngine;

	[Serializable]
	public class PricesConfigurationData
	{
		#region Nested classes
		[Serializable]
		public class PriceData
		{
			#region Fields
			[SerializeField]
			private int id;

			[SerializeField]
			private ShopTab shopTab;

			[SerializeField]
			private AssetBundleType assetBundleType;

			[SerializeField]
			private int kitchenIdsMask;

			[SerializeField]
			private string[] kitchenIds;

			[SerializeField]
			private float price;

			/// <summary>
			/// Rows without an explicit order get 999.
			/// </summary>
			[SerializeField]
			private int priorityOrderInShop = 999;

			[SerializeField] 
			private string requiredDlc;

            /// <summary>
            /// Parts, products and small product spawners share the "product_" prefix; a bundle
            /// type missing here yields an empty LocID.
            /// </summary>
            private static readonly Dictionary<AssetBundleType, string> assetBundlesLocalizationBindings = new Dictionary<AssetBundleType, string>
            {
                { AssetBundleType.CONTAINERS, "container_" },
                { AssetBundleType.TOOLS, "tool_" },
                { AssetBundleType.PARTS, "product_" },
                { AssetBundleType.PRODUCTS, "product_" },
                { AssetBundleType.DUMMY, "dummy_" },
                { AssetBundleType.PRODUCTSSPAWNERSMALL, "product_" },
                { AssetBundleType.VIRTUAL, "virtual_" },
            };
			#endregion

			#region Properties
			public int Id
			{
				get { return id; }
				set { id = value; }
			}

			public ShopTab ShopTab
			{
				get { return shopTab; }
				set { shopTab = value; }
			}

			public AssetBundleType AssetBundleType
			{
				get { return assetBundleType; }
				set { assetBundleType = value; }
			}

			public int KitchenIdsMask
			{
				get { return kitchenIdsMask; }
				set { kitchenIdsMask = value; }
			}

			public string[] KitchenIds
			{
				get { return kitchenIds; }
				set { kitchenIds = value; }
			}
			
			public float Price
			{
				get { return price; }
				set { price = value; }
			}

			public string Name
			{
				get { return Localization.Get(LocID); }
			}

			public string LocID
			{
				get
				{
					if (assetBundleType == AssetBundleType.VIRTUAL)
					{
						// Virtual items take their key from the loaded ShopVirtualItem, which goes
						// back through the prices configuration's GetContent; an item that does
						// not load gives an empty key.
						var virtualItem = Game.Configurations.Common.Prices.GetContent<ShopVirtualItem>(this);
						return virtualItem?.PresentationNameLocalizationKey ?? string.Empty;
					}

					if (assetBundlesLocalizationBindings.ContainsKey(AssetBundleType))
					{
						// For a TOOLS row with id 42 this gives "tool_42".
						return string.Format("{0}{1}", assetBundlesLocalizationBindings[AssetBundleType],
							this.Id);
					}

					return string.Empty;
				}
			}

			public int ShopOrder
			{
				get { return priorityOrderInShop; }
				set { priorityOrderInShop = value; }
			}

			public string RequiredDlc
			{
				get { return requiredDlc; }
				set { requiredDlc = value; }
			}
			#endregion

			#region Methods
			/// <summary>
			/// Rows count as the same when id, bundle type and tab match; price, kitchens, order
			/// and DLC are not compared.
			/// </summary>
			public bool Is(PriceData other)
			{
				return Id == other.Id && AssetBundleType == other.AssetBundleType &&
				        ShopTab == other.ShopTab;
			}
			#endregion
		}
		#endregion
		
		public enum ShopTab
		{
			None,
			Products,
			Spices,
			Liquids,
			Utensils,
			Misc,
			Ignored,
			RefrigeratorProductSpawner,
			NormalProductSpawner,
			Forms,
			Tools,
			Containers,
			BakingProducts,
		}

		#region Fields
		[SerializeField]
		private List<PriceData> priceDataCollection;
		#endregion

		#region Properties
		public List<PriceData> PriceDataCollection
		{
			get { return priceDataCollection; }
		}
		#endregion

		#region Methods
		public List<PriceData> GetPriceDataCollection(string kitchenId)
		{
			// A row matches when the kitchen id is one of its KitchenIds; KitchenIdsMask plays no
			// part in any of these filters.
			return PriceDataCollection.Where(priceData => priceData.KitchenIds.Contains(kitchenId)).ToList();
		}

		public List<PriceData> GetPriceDataCollection(ShopTab shopTab)
		{
			return PriceDataCollection.Where(priceData => priceData.ShopTab == shopTab).ToList();
		}

		public List<PriceData> GetPriceDataCollection(ShopTab shopTab, string kitchenId)
		{
			return Filter(kitchenId, shopTab).ToList();
		}

		/// <summary>
		/// The params array is passed on to the IReadOnlyList overload of Filter, so a call with no
		/// tabs matches no rows.
		/// </summary>
		public List<PriceData> GetPriceDataCollection(string kitchenId, params ShopTab[] shopTabs)
		{
			return new List<PriceData>(Filter(kitchenId, shopTabs));
		}

		/// <summary>
		/// The query runs on enumeration, so rows added to the collection in between are included.
		/// </summary>
		public IEnumerable<PriceData> Filter(string kitchenId, ShopTab shopTab)
		{
			return PriceDataCollection.Where(x => x.KitchenIds.Contains(kitchenId) && shopTab == x.ShopTab);
		}

		public IEnumerable<PriceData> Filter(string kitchenId, IReadOnlyList<ShopTab> shopTabs)
		{
			return PriceDataCollection.Where(x => x.KitchenIds.Contains(kitchenId) && shopTabs.Contains(x.ShopTab));
		}
		#endregion
	}
}

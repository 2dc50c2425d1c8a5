/*
 * Stores one stack in a parcel: catalog id, asset bundle type and quantity, which are the only
 * serialized parts. Price data is looked up from the prices configuration on first access and then
 * cached. Clone copies all fields, including the cached reference.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace Parcel
{
	[System.Serializable]
	public class ParcelElementData
	{
		#region Fields
		[SerializeField][JsonProperty]	private int elementID;
		[SerializeField][JsonProperty]	private AssetBundleType elementAssetBundleType;
		[SerializeField][JsonProperty]	private int quantity;

		/// <summary>
		/// Not serialized; it is rebuilt lazily after loading or construction.
		/// </summary>
		[JsonIgnore][CanBeNull] private Configuration.PricesConfigurationData.PriceData cachedPriceData;
		#endregion

		#region Properties
		[JsonIgnore]
		[CanBeNull]
		public Configuration.PricesConfigurationData.PriceData PriceData
		{
			get
			{
				// A null lookup result is not cached, so the lookup repeats on the next access.
				cachedPriceData = cachedPriceData ?? Game.Configurations.Common.Prices.GetPriceData(elementID, elementAssetBundleType);
				return cachedPriceData;
			}
		}

		[JsonIgnore]
		public int Quantity
		{
			get { return quantity; }
			set { quantity = value; }
		}
		#endregion

		#region Constructors
		public ParcelElementData()
		{
			// Defaults used by deserialization and Clone: id -1 and zero quantity.
			elementID = -1;
			quantity = 0;
		}

		public ParcelElementData(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
		{
			this.elementID = priceData.Id;
			this.elementAssetBundleType = priceData.AssetBundleType;
			this.quantity = quantity;
		}
		#endregion

		#region Public Methods

		public ParcelElementData Clone()
		{
			var clone = new ParcelElementData();
			clone.quantity = quantity;
			clone.elementID = elementID;
			clone.elementAssetBundleType = elementAssetBundleType;
			// The clone shares the same cached price data object rather than looking it up again.
			clone.cachedPriceData = cachedPriceData;

			return clone;
		}
		#endregion
	}
}

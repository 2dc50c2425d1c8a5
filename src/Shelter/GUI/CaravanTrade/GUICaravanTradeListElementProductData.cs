/*
 * Trade entry for a product, built on the price-entry model. It looks up the ProductGroup from the
 * price data's id and takes its icon, radiation and "recently unlocked" state from it. The two
 * public constructors both run the private one, which sets infinite stock and the group's own
 * quantity per item. Their bodies then override those values: one uses a caller-chosen ownership
 * and stock, and the other makes a player-owned entry with zero stock and a custom
 * QuantityPerItem. The sell multiplier rises to full price for the current faction's favourite
 * product.
 */
using Configuration;
using UnityEngine;
using LanleTix;

namespace Shelter.GUI.CaravanTrade
{
	public class GUICaravanTradeListElementProductData : GUICaravanTradeListElementWithPriceData
	{
		private readonly System.Action<GUICaravanTradeListElementProductData> action;

		public float QuantityPerItem { get; }

		public ProductGroup ProductGroup { get; }

		public int ProductId => ProductGroup.id;

		public override Sprite Icon => ProductGroup.icon;

		public override string NameLocId => PriceData.LocID;

		public override string ExtrasLong => string.Empty;

		/// <summary>
		/// Liquids are formatted from QuantityPerItem in the mL/L style. Spices use the group's
		/// stat quantity as it is, and every other type uses that quantity divided by 1000.
		/// </summary>
		public override string ExtrasShort =>
			ProductGroup.type switch
			{
				ProductType.Liquid => PresentationUtils.ProductQuantityToString(QuantityPerItem, ProductQuantityType.MlL, 0),
				ProductType.Spice => PresentationUtils.GetProductCountString(ProductGroup, ProductGroup.stats.quantity),
				_ => PresentationUtils.GetProductCountString(ProductGroup, ProductGroup.stats.quantity / 1000f)
			};

		public override bool IsQuantifiable => true;

		public override int Quantity => VirtualQuantity;

		public override float RawPrice => PriceData.Price;

		public override int RadiationLevel => RadiationCalculator.GetProductRadioactivity(ProductGroup.id);

		public override string SearchString => Localization.Get(NameLocId);

		public override bool IsNew => Game.CurrentShelterGameService.Trade.IsProductRecentlyUnlocked(ProductGroup.id);

		/// <summary>
		/// The property pattern needs a non-null current faction. Example: RawPrice 20, multiplier
		/// 1, no discount gives a sell price of min(20, 20) = 20 for the favourite product instead
		/// of ceil(20 * 0.5) = 10.
		/// </summary>
		protected override float SellMultiplier
		{
			get
			{
				return Game.CurrentShelterGameService.FactionsService.CurrentFaction is { FavouriteProductId: var favouriteProductId } && favouriteProductId == ProductId
					? 1f
					: base.SellMultiplier;
			}
		}

		/// <summary>
		/// The private constructor first sets infinite stock, then this body replaces it with the
		/// given value, which defaults to INFINITE_QUANTITY.
		/// </summary>
		public GUICaravanTradeListElementProductData(
			PricesConfigurationData.PriceData pd,
			ShopItemOwnership ownership,
			System.Action<GUICaravanTradeListElementProductData> action,
			int virtualQuantity = INFINITE_QUANTITY)
			: this(pd, ownership, action) { VirtualQuantity = virtualQuantity; }

		public GUICaravanTradeListElementProductData(
			PricesConfigurationData.PriceData pd,
			float quantityPerItem,
			System.Action<GUICaravanTradeListElementProductData> action)
			: this(pd, ShopItemOwnership.Player, action)
		{
			// Replaces the infinite stock and the group quantity set by the private constructor,
			// so this entry starts at zero stock with the caller's amount per item.
			VirtualQuantity = 0;
			QuantityPerItem = quantityPerItem;
		}

		/// <summary>
		/// Null is passed as the base action because Action here invokes this class's own typed
		/// callback.
		/// </summary>
		private GUICaravanTradeListElementProductData(
			PricesConfigurationData.PriceData pd,
			ShopItemOwnership ownership,
			System.Action<GUICaravanTradeListElementProductData> action)
			: base(pd, ownership, null)
		{
			ProductGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(pd.Id);
			VirtualQuantity = INFINITE_QUANTITY;
			QuantityPerItem = ProductGroup.stats.quantity;
			this.action = action;
		}

		public override void Action() { action?.Invoke(this); }
	}
}

/*
 * Trade entry priced from a price configuration record, and the base for product entries. The
 * constructor resolves the icon once. Virtual assets get it from their ShelterVirtualShopItem;
 * other assets get it from the cost content, if any. Name and raw price are read from the price
 * data, and the stock defaults to infinite.
 */
using Configuration;
using UnityEngine;

namespace Shelter.GUI.CaravanTrade
{
	public class GUICaravanTradeListElementWithPriceData : GUICaravanTradeListElementData
	{
		private readonly System.Action<GUICaravanTradeListElementWithPriceData> action;

		public ShelterVirtualShopItem VirtualItem { get; }

		public PricesConfigurationData.PriceData PriceData { get; }

		public override Sprite Icon { get; }

		public override string NameLocId => PriceData.LocID;

		public override string ExtrasShort => string.Empty;

		public override string ExtrasLong => string.Empty;

		/// <summary>
		/// Non-virtual entries have no VirtualItem, so they count as quantifiable.
		/// </summary>
		public override bool IsQuantifiable => VirtualItem?.IsQuantifiable ?? true;

		public override int Quantity => VirtualQuantity;

		public override float RawPrice => PriceData.Price;

		public override int RadiationLevel => NO_RAD;

		public override string SearchString => Localization.Get(NameLocId);

		public override bool IsNew => Game.CurrentShelterGameService.Trade.IsItemRecentlyUnlocked(PriceData);

		public GUICaravanTradeListElementWithPriceData(PricesConfigurationData.PriceData priceData, ShopItemOwnership ownership, System.Action<GUICaravanTradeListElementWithPriceData> action, int count = INFINITE_QUANTITY) : base(ownership)
		{
			// Only virtual assets set VirtualItem. For others, a null cost leaves Icon null.
			if (priceData.AssetBundleType == AssetBundleType.VIRTUAL)
			{
				VirtualItem = Game.Configurations.Common.Prices.GetContent<ShelterVirtualShopItem>(priceData);
				Icon = VirtualItem.PresentationIcon;
			}
			else
			{
				ICost cost = Game.Configurations.Common.Prices.GetContent(priceData);
				if (cost != null) { Icon = PresentationUtils.GetIcon(cost); }
			}

			this.action = action;
			PriceData = priceData;
			// With the default count of INFINITE_QUANTITY, the entry never runs out and shows no
			// count.
			VirtualQuantity = count;
		}

		public override void Action() { action?.Invoke(this); }
	}
}

using static Configuration.PricesConfigurationData;

namespace Shelter.GUI.CaravanTrade
{
	/// <summary>
	/// Window tab that's selling and buying liquids.
	/// </summary>
	public class GUICaravanTradeWindowTabLiquids : GUICaravanTradeWindowTabProductsBase
	{
		/// <summary>
		/// Price group used by the shared products base.
		/// </summary>
		protected override ShopTab ShopTab => ShopTab.Liquids;

		public override ShelterShopTab TabCategory => ShelterShopTab.Liquids;
	}
}

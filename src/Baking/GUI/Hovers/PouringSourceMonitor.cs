/*
 * Extends the base pouring monitor so that, after each amount update, a price label and icon
 * appear for a dominant product that has loose-product dispenser data, except in sandbox mode. The
 * price is the product's configured price multiplied by the base count and divided by the product
 * group's stats quantity, then shown with no decimal places. Missing label or icon references end
 * the update early and log an error outside shelter mode.
 */
using System.Collections.Generic;
using UnityEngine;
using CS.GUI;
using LanleTix;

namespace Baking.GUI.Hovers
{
	public class PouringSourceMonitor : GUIPouringMonitorInstance
	{
		[SerializeField]
		private AutoLocalizedText priceLabel;
		[SerializeField]
		private GameObject priceIcon;

		public override void AddAmmount(float ammount, bool fluid, bool outOfContainer = true, Dictionary<ProductPartStats, float> products = null, bool isFilling = false)
		{
			base.AddAmmount(ammount, fluid, outOfContainer, products, isFilling);

			if(priceIcon.IsNull() || priceLabel.IsNull())
			{
				if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
					Debug.LogError("One of elements is not assigned, early return");
				return;
			}
			
			var looseProductInfo = DominantProduct != null
				? Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(DominantProduct.productID)
				: null;
			var shouldDisplayPrice = looseProductInfo != null && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox);
			priceLabel.gameObject.SetActive(shouldDisplayPrice);
			priceIcon.gameObject.SetActive(shouldDisplayPrice);

			if (shouldDisplayPrice)
			{
				var measuringCupGrams = TemporalSingleton<ProductsManager>.Me
					.GetProductGroup(looseProductInfo.ID).stats.quantity;
				var grams = Game.Configurations.Common.Prices.GetPrice(looseProductInfo.ID, AssetBundleType.PRODUCTS) * count / measuringCupGrams;
		
				priceLabel.text = grams.ToString("F0");
			}
		}
	}
}

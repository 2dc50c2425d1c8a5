/*
 * Builds one trade tab for a price group and handles its purchases and sales. UpdateContents
 * clears and rebuilds two lists. The caravan list holds products that are available or needed by a
 * quest, and the player list holds limited products the player owns; the day's discount is then
 * reapplied. Buying and selling go through the base class's count dialogs, whose callbacks move
 * money, update the trade service and the limited product store, and refresh the affected element.
 * Every add or remove raises the base class's element events, so views mirror both lists.
 */
using System.Collections.Generic;
using static Configuration.PricesConfigurationData;
using LanleTix;

namespace Shelter.GUI.CaravanTrade
{
	/// <summary>
	/// A base class for tabs that trade products of one price group. The caravan offers every
	/// available product of the group in unlimited stock; the player offers the products held in
	/// limited stock. Bought products wait for delivery in the trade service.
	/// </summary>
	public abstract class GUICaravanTradeWindowTabProductsBase : GUICaravanTradeWindowTab
	{
		private readonly List<GUICaravanTradeListElementProductData> playerElements = new List<GUICaravanTradeListElementProductData>();
		private readonly List<GUICaravanTradeListElementProductData> caravanElements = new List<GUICaravanTradeListElementProductData>();

		/// <summary>
		/// Price group whose products this tab trades.
		/// </summary>
		protected abstract ShopTab ShopTab { get; }

		public override IReadOnlyList<GUICaravanTradeListElementData> PlayerElements => playerElements;

		public override IReadOnlyList<GUICaravanTradeListElementData> CaravanElements => caravanElements;

		public override void UpdateContents()
		{
			// Every old element is announced as removed before the lists are cleared, so listeners
			// drop their views before the rebuild adds new ones.
			foreach (GUICaravanTradeListElementProductData element in playerElements)
			{
				TriggerElementRemoved(element);
			}

			foreach (GUICaravanTradeListElementProductData element in caravanElements)
			{
				TriggerElementRemoved(element);
			}

			playerElements.Clear();
			caravanElements.Clear();

			CaravanTradeService trade = Game.CurrentShelterGameService.Trade;
			List<int> questProducts = trade.GetAvailableQuestProducts();

			foreach (PriceData priceData in GetPriceData(ShopTab))
			{
				// The caravan offers a product if it is available or a quest asks for it, so quest
				// products appear even when not otherwise available.
				if (trade.IsItemAvailable(priceData) || questProducts.Contains(priceData.Id))
				{
					AddElement(caravanElements, new GUICaravanTradeListElementProductData(priceData, ShopItemOwnership.Caravan, Buy));
				}

				// The player side lists only products with a positive held count. That count
				// becomes the element's virtual quantity, next to the per-item quantity from the
				// product group's stats.
				if (Game.CurrentShelterGameService.LimitedProductManager.TryGetProductCount(priceData.Id, out int count) && count > 0)
				{
					float quantityPerItem = TemporalSingleton<ProductsManager>.Me.GetProductGroup(priceData.Id).stats.quantity;
					var element = new GUICaravanTradeListElementProductData(priceData, quantityPerItem, Sell);
					element.VirtualQuantity = count;
					AddElement(playerElements, element);
				}
			}

			// A discount picked earlier in the day stays on the rebuilt elements.
			PriceData discounted = trade.GetDiscountedItem(TabCategory);
			if (discounted != null)
			{
				SetDiscount(discounted, caravanElements);
				SetDiscount(discounted, playerElements);
			}

			UpdateTabHeader();
		}

		public override void UpdateDiscount()
		{
			UpdateDiscount(caravanElements, playerElements);
		}

		private void AddElement(List<GUICaravanTradeListElementProductData> elements, GUICaravanTradeListElementProductData element)
		{
			elements.Add(element);
			TriggerElementAdded(element);
		}

		private static void SetDiscount(PriceData priceData, List<GUICaravanTradeListElementProductData> elements)
		{
			foreach (GUICaravanTradeListElementProductData element in elements)
			{
				if (element.PriceData == priceData)
				{
					// The discount is half the raw price rounded down; for example, a raw price of
					// 15 gives 7 off.
					element.DiscountAmount = UnityEngine.Mathf.FloorToInt(element.RawPrice * 0.5f);
				}
			}
		}

		private void Buy(GUICaravanTradeListElementProductData element)
		{
			if (!element.CanPerformAction())
			{
				return;
			}

			DetermineCountAndBuy(element, count =>
			{
				CaravanTradeService trade = Game.CurrentShelterGameService.Trade;
				// The cost is the discounted price times the chosen count; for example, 3 items at
				// 8 take 24 from the money.
				TransferMoney(-element.DiscountedPrice * count);
				trade.AddBoughtItem(element.PriceData, count);
				trade.ClearRecentlyUnlockedStatus(element.PriceData);
				trade.NotifyItemBought(element.PriceData, count);
				element.TriggerUpdate();
				UpdateTabHeader();
			});
		}

		private void Sell(GUICaravanTradeListElementProductData element)
		{
			if (!element.CanPerformAction())
			{
				return;
			}

			DetermineCountAndSell(element, count =>
			{
				TransferMoney(element.DiscountedPrice * count);
				Game.CurrentShelterGameService.LimitedProductManager.Add(element.ProductId, -count);
				element.VirtualQuantity -= count;
				Game.CurrentShelterGameService.Trade.NotifyItemSold(element.PriceData, count);

				// When the element's Quantity is no longer positive after the sale, it leaves the
				// player list and is announced as removed; otherwise it only redraws.
				if (element.Quantity <= 0)
				{
					playerElements.Remove(element);
					TriggerElementRemoved(element);
				}
				else
				{
					element.TriggerUpdate();
				}
			});
		}
	}
}

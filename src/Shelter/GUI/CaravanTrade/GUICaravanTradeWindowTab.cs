using System;
using System.Collections.Generic;
using System.Linq;
using static Configuration.PricesConfigurationData;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using WI;

namespace Shelter.GUI.CaravanTrade
{
	/// <summary>
	/// A base class for a category tab of the in-caravan area. Overridden by each tab.
	/// </summary>
	public abstract class GUICaravanTradeWindowTab : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler,
		IPointerExitHandler
	{
		public event Action<GUICaravanTradeWindowTab, bool> SelectionChanged;
		public event Action<GUICaravanTradeWindowTab, GUICaravanTradeListElementData> ElementAdded;
		public event Action<GUICaravanTradeWindowTab, GUICaravanTradeListElementData> ElementRemoved;
		
		[SerializeField] private Toggle toggle;
		[SerializeField] private TMP_Text tabName;
		[SerializeField] private TMP_ColorGradient activeGradient;
		[SerializeField] private TMP_ColorGradient inactiveGradient;
		[SerializeField] private Image discountIndicator;
		[SerializeField] private Image newItemIndicator;
		[SerializeField] private Image hoverIndicator;

		private GUICaravanTradeQuantityPopup quantityPopup;

		/// <summary>
		/// All of the items in the player elements group.
		/// </summary>
		public abstract IReadOnlyList<GUICaravanTradeListElementData> PlayerElements { get; }
		
		/// <summary>
		/// All of the items in the caravan elements group.
		/// </summary>
		public abstract IReadOnlyList<GUICaravanTradeListElementData> CaravanElements { get; }

		public abstract ShelterShopTab TabCategory { get; }

		/// <summary>
		/// Returns whether this tab is currently selected.
		/// </summary>
		public bool IsSelected
		{
			get => toggle.isOn;
			set => toggle.isOn = value;
		}
		
		public abstract void UpdateContents();

		/// <summary>
		/// Refreshes the discount. To be called when entering caravan for the first time in a day.
		/// </summary>
		public abstract void UpdateDiscount();

		protected virtual void OnValidate()
		{
			if (tabName == null)
			{
				tabName = GetComponent<TMP_Text>();
			}
		}

		protected virtual void Awake()
		{
			toggle.onValueChanged.AddListener(OnToggleValueChanged);
		}

		private void OnEnable()
		{
			hoverIndicator.enabled = false;
		}

		/// <summary>
		/// Initializes the quantity popup instance used in this tab.
		/// </summary>
		public void Initialize(GUICaravanTradeQuantityPopup quantityPopup)
		{
			this.quantityPopup = quantityPopup;
		}

		private void OnToggleValueChanged(bool isSelected)
		{
			tabName.colorGradientPreset = isSelected ? activeGradient : inactiveGradient;
			SelectionChanged?.Invoke(this, isSelected);
		}

		/// <summary>
		/// Loads the parameters for all items in a tab (e.g. price).
		/// </summary>
		protected List<PriceData> GetPriceData(ShopTab enumType)
		{
			string kitchenSceneId = GameManager.Me.KitchenID;

			return Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(enumType,
				kitchenSceneId);
		}

		/// <summary>
		/// Loads the parameters for all items in a tab (e.g. price) from all given prices groups.
		/// </summary>
		protected List<PriceData> GetPriceData(params ShopTab[] enumTypes)
		{
			string kitchenSceneId = GameManager.Me.KitchenID;
			
			return Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(kitchenSceneId, enumTypes);
		}

		/// <summary>
		/// Executes a change to the player's money by a given amount.
		/// </summary>
		protected void TransferMoney(float playerMoneyChange)
		{
			if (playerMoneyChange < 0 && PlayerStats.Me.Cash < -playerMoneyChange)
			{
				Debug.LogError("Insufficient funds for transaction!");
			}

			PlayerStats.Me.ChangeCash(playerMoneyChange, PlayerStats.CashType.TRADE);
		}
		
		protected void TriggerElementAdded(GUICaravanTradeListElementData data)
		{
			ElementAdded?.Invoke(this, data);
		}

		protected void TriggerElementRemoved(GUICaravanTradeListElementData data)
		{
			ElementRemoved?.Invoke(this, data);
		}

		/// <summary>
		/// Updates tab headers basing on caravan elements list.
		/// </summary>
		public void UpdateTabHeader()
		{
			UpdateTabHeader(CaravanElements.Any(x => x.IsNew), CaravanElements.Any(x => x.IsDiscounted));
		}

		private void UpdateTabHeader(bool anyNewItems, bool anyDiscountedItems)
		{
			newItemIndicator.gameObject.SetActive(anyNewItems);
			discountIndicator.gameObject.SetActive(anyDiscountedItems);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			hoverIndicator.enabled = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			hoverIndicator.enabled = false;
		}

		/// <summary>
		/// Initializes a sell action on a specified item after determining its quantity.
		/// If possible, provides user with a UI prompt for quantity selection.
		/// Calls a result handler with a result of size 1 if no prompt is required.
		/// </summary>
		protected void DetermineCountAndSell(GUICaravanTradeListElementData element, Action<int> resultHandler)
		{
			DetermineCount(quantityPopup, element, -1, "shelter_trade_sell", resultHandler, false);
		}

		/// <summary>
		/// Initializes a buy action on a specified item after determining its quantity.
		/// If possible, provides user with a UI prompt for quantity selection.
		/// Calls a result handler with a result of size 1 if no prompt is required.
		/// </summary>
		protected void DetermineCountAndBuy(GUICaravanTradeListElementData element, Action<int> resultHandler)
		{
			// Passes current cash as the funds limit for buying. Selling passes -1, so the
			// maxQuantity branch below keeps the stock limit or 1000.
			DetermineCount(quantityPopup, element, PlayerStats.Me.Cash, "boxofstuff_buy", resultHandler, true);
		}

		/// <summary>
		/// Initializes a buy or sell action on a specified item after determining its quantity.
		/// If possible, provides user with a UI prompt for quantity selection.
		/// Calls a result handler with a result of size 1 if no prompt is required.
		/// </summary>
		public static void DetermineCount(GUICaravanTradeQuantityPopup quantityPopup, GUICaravanTradeListElementData element, float funds, string headerLocId, Action<int> resultHandler, bool isBuying)
		{
			// If this action is not quantifiable, call back immediately.
			if (!element.IsQuantifiable)
			{
				resultHandler.Invoke(1);
				return;
			}

			// Free item with infinite stock? Ask for quantity required.
			if (element.DiscountedPrice == 0)
			{
				if (element.IsInfinite)
				{
					quantityPopup.Show(element, headerLocId, element.NameLocId, element.DiscountedPrice, resultHandler, isBuying);
				}
				else
				{
					if (element.Quantity == 1)
					{
						resultHandler?.Invoke(1);
					}
					else
					{
						quantityPopup.Show(element, headerLocId, element.NameLocId, element.Quantity, element.DiscountedPrice, resultHandler, isBuying);
					}
				}
				return;
			}
			
			// Calculate how many items can be afforded or are in stock.
			int maxQuantity = 1000;
			if (funds > 0)
			{
				maxQuantity = Mathf.FloorToInt(funds / element.DiscountedPrice);
			}

			if (!element.IsInfinite)
			{
				maxQuantity = Mathf.Min(element.Quantity, maxQuantity);
			}

			// Returns without calling resultHandler, so the caller never gets a result in this
			// case.
			if (maxQuantity == 0)
			{
				Debug.LogError("Tried to sell/buy an item that can't be afforded or is unavailable!");
				return;
			}

			// Single available item is a simple call.
			if (maxQuantity == 1)
			{
				resultHandler.Invoke(1);
				return;
			}
			
			quantityPopup.Show(element, headerLocId, element.NameLocId, maxQuantity, element.DiscountedPrice, resultHandler, isBuying);
		}

		/// <summary>
		/// Updates discount of elements and returns a data object for a discounted item.
		/// Selects a random item to discount.
		/// </summary>
		protected PriceData UpdateDiscount(IReadOnlyList<GUICaravanTradeListElementWithPriceData> candidates,
			IReadOnlyList<GUICaravanTradeListElementWithPriceData> playerElements)
		{
			var previouslyDiscountedItem = Game.CurrentShelterGameService.Trade.GetDiscountedItem(TabCategory);

			if (candidates.Count == 0)
			{
				return null;
			}
			
			// Only one item available and it's the one previously discounted? Still feels like the discount has been renewed.
			if (candidates.Count == 1 && candidates[0].PriceData == previouslyDiscountedItem)
			{
				SetDiscount(previouslyDiscountedItem, candidates);
				SetDiscount(previouslyDiscountedItem, playerElements);
				return previouslyDiscountedItem;
			}

			GUICaravanTradeListElementWithPriceData discountedItem = null;
			
			// Redraws until an item other than the previous day's discount is picked, which needs
			// at least two candidates.
			while (discountedItem == null || discountedItem.PriceData == previouslyDiscountedItem)
			{
				discountedItem = candidates.RandomElement();
			}

			Game.CurrentShelterGameService.Trade.SetDiscountedItem(TabCategory, discountedItem.PriceData);
			// Candidates already holds the picked element directly. The player list is searched by
			// PriceData for its matching copy.
			SetDiscount(discountedItem);
			SetDiscount(discountedItem.PriceData, playerElements);

			return discountedItem.PriceData;
		}
		
		private void SetDiscount(PriceData discountedItem,
			IReadOnlyList<GUICaravanTradeListElementWithPriceData> elements)
		{
			var discountedElement = elements.FirstOrDefault(x => x.PriceData == discountedItem);

			if (discountedElement != null)
			{
				SetDiscount(discountedElement);
			}
		}

		private void SetDiscount(GUICaravanTradeListElementWithPriceData element)
		{
			// Half of the raw price, rounded down. For example, a raw price of 7 gives a
			// DiscountAmount of 3.
			element.DiscountAmount = Mathf.FloorToInt(element.RawPrice * 0.5f);
			element.TriggerUpdate();
		}
	}
}

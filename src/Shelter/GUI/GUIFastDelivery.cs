using System.Collections.Generic;
using System.Linq;
using Configuration;
using CS.GUI;
using Parcel;
using Shelter.GUI.CaravanTrade;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace Shelter.GUI
{
	/// <summary>
	/// Express-delivery window opened from the radio. The player fills a cart from the goods of the
	/// selected tab and orders it as one parcel, paid at once. While that parcel is on its way or
	/// waiting at the door, the cart cannot order again.
	/// </summary>
	public class GUIFastDelivery : GUIGenericWindow
	{
		[SerializeField] private List<GUIFastDeliveryTab> tabs = new List<GUIFastDeliveryTab>();
		[SerializeField] private GUICaravanTradeWindowList offerList;
		[SerializeField] private GUICaravanTradeWindowList cartList;
		[SerializeField] private GUIFastDeliveryCart guiCart;
		[SerializeField] private GUICaravanTradeQuantityPopup quantityPopup;
		[SerializeField] private GUIFastDeliveryConfirmPopup confirmPopup;
		[SerializeField] private Button orderButton;
		[SerializeField] private Button closeButton;

		private readonly List<GUICaravanTradeListElementData> offerElements = new List<GUICaravanTradeListElementData>();

		private GUIFastDeliveryTab activeTab;

		public FastDeliveryCart Cart { get; } = new FastDeliveryCart();

		public GUIFastDeliveryTab ActiveTab => activeTab;

		/// <summary>
		/// The express parcel that is still on its way or waiting to be picked up, if any.
		/// </summary>
		public ParcelData ActiveParcel => Game.CurrentShelterGameService.Parcels.Parcels?
			.LastOrDefault(x => x.SenderId == ParcelsManager.SHELTER_FAST_DELIVERY_ID && x.ParcelState != ParcelState.Received);

		private void Awake()
		{
			Cart.Initialize(quantityPopup);
			offerList.Initialize(quantityPopup);
			cartList.Initialize(quantityPopup);
			guiCart.Initialize(Cart);

			Cart.ItemAdded += Cart_ItemAdded;
			Cart.ItemRemoved += Cart_ItemRemoved;
			ParcelData.ParcelStateChanged += ParcelData_ParcelStateChanged;

			foreach (GUIFastDeliveryTab tab in tabs)
			{
				tab.SelectionChanged += Tab_SelectionChanged;
			}

			orderButton?.onClick.AddListener(Order);
			closeButton?.onClick.AddListener(CloseWindow);
		}

		protected override void OnDestroy()
		{
			Cart.ItemAdded -= Cart_ItemAdded;
			Cart.ItemRemoved -= Cart_ItemRemoved;
			ParcelData.ParcelStateChanged -= ParcelData_ParcelStateChanged;

			foreach (GUIFastDeliveryTab tab in tabs)
			{
				tab.SelectionChanged -= Tab_SelectionChanged;
			}
			base.OnDestroy();
		}

		public override void OpenWindow()
		{
			base.OpenWindow();

			quantityPopup.Hide();
			guiCart.SetIncomingParcel(ActiveParcel);

			if (tabs.Count > 0)
			{
				SelectTab(activeTab != null ? activeTab : tabs[0]);
			}

			UpdateNewItemNotifications();
		}

		private void Update()
		{
			if (!IsActive)
			{
				return;
			}

			// An open popup takes all input, the confirmation first.
			if (confirmPopup.IsActive)
			{
				confirmPopup.HandleInput();
				return;
			}

			if (quantityPopup.IsActive)
			{
				quantityPopup.HandleInput();
				return;
			}

			if (Game.Input.UICancel.GetButtonDown())
			{
				CloseWindow();
			}
		}

		public void SelectTab(GUIFastDeliveryTab tab)
		{
			activeTab = tab;
			foreach (GUIFastDeliveryTab other in tabs)
			{
				// Setting the toggle raises SelectionChanged, which ignores deselection.
				other.IsSelected = other == tab;
			}

			UpdateOffer();
		}

		private void Tab_SelectionChanged(GUIFastDeliveryTab tab, bool isSelected)
		{
			if (isSelected && tab != activeTab)
			{
				SelectTab(tab);
			}
		}

		/// <summary>
		/// The offer of a tab is every available item of its price group in this kitchen, plus
		/// the custom express products of that group, each listed once.
		/// </summary>
		private void UpdateOffer()
		{
			offerElements.Clear();

			if (activeTab != null)
			{
				foreach (PricesConfigurationData.PriceData priceData in GetOffer(activeTab.ShopTab))
				{
					offerElements.Add(new GUICaravanTradeListElementWithPriceData(priceData, ShopItemOwnership.Caravan, AddToCart));
				}
			}

			offerList.SetElements(offerElements, string.Empty);
		}

		private List<PricesConfigurationData.PriceData> GetOffer(PricesConfigurationData.ShopTab shopTab)
		{
			var prices = Game.Configurations.Common.Prices;
			List<PricesConfigurationData.PriceData> offer = prices.PricesConfigurationData.GetPriceDataCollection(shopTab, GameManager.Me.KitchenID);

			var customProducts = Game.Configurations.Shelter.CustomFastDeliveryProducts?.CustomProductsDataCells;
			if (customProducts != null)
			{
				foreach (var custom in customProducts)
				{
					PricesConfigurationData.PriceData priceData = prices.GetPriceData(custom.Id, custom.BundleType);
					if (priceData != null && priceData.ShopTab == shopTab && !offer.Contains(priceData))
					{
						offer.Add(priceData);
					}
				}
			}

			return offer.Where(x => Game.CurrentShelterGameService.Trade.IsItemAvailable(x)).ToList();
		}

		private void UpdateNewItemNotifications()
		{
			foreach (GUIFastDeliveryTab tab in tabs)
			{
				tab.SetNewItemNotification(GetOffer(tab.ShopTab).Any(x => Game.CurrentShelterGameService.Trade.IsItemRecentlyUnlocked(x)));
			}
		}

		/// <summary>
		/// Only while ordering; the quantity is limited by the cash left after what the cart holds.
		/// </summary>
		private void AddToCart(GUICaravanTradeListElementWithPriceData element)
		{
			if (guiCart.CurrentState != GUIFastDeliveryCart.State.Ordering)
			{
				return;
			}

			float funds = PlayerStats.Me.Cash - Cart.TotalValue;
			if (funds < element.DiscountedPrice)
			{
				return;
			}

			GUICaravanTradeWindowTab.DetermineCount(quantityPopup, element, funds, "boxofstuff_buy", count =>
			{
				Cart.AddItem(element, count);
			}, isBuying: true);
		}

		private void Cart_ItemAdded(GUICaravanTradeListElementData element)
		{
			cartList.AddElement(element, string.Empty);
		}

		private void Cart_ItemRemoved(GUICaravanTradeListElementData element)
		{
			cartList.RemoveElement(element);
		}

		/// <summary>
		/// Asks for confirmation, then pays the cart, sends it as one express parcel and empties it.
		/// </summary>
		public void Order()
		{
			if (guiCart.CurrentState != GUIFastDeliveryCart.State.Ordering || Cart.Items.Count == 0 || PlayerStats.Me.Cash < Cart.TotalValue)
			{
				return;
			}

			int itemCount = Cart.Items.Sum(x => x.Quantity);
			float deliveryTime = GameManager.Me.IsSandboxMode ? 0f : CaravanTradeService.CalculatePackageDeliveryTime(itemCount);

			confirmPopup.Show(() =>
			{
				float cost = Cart.TotalValue;
				foreach (GUICaravanTradeListElementWithPriceData item in Cart.Items)
				{
					Game.CurrentShelterGameService.Trade.ClearRecentlyUnlockedStatus(item.PriceData);
					Game.CurrentShelterGameService.Trade.NotifyItemBought(item.PriceData, item.Quantity);
				}

				PlayerStats.Me.ChangeCash(-cost, PlayerStats.CashType.TRADE);
				Cart.ConvertToParcel();
				Cart.Empty();
				cartList.SetElements(new List<GUICaravanTradeListElementData>(), string.Empty);
				guiCart.SetIncomingParcel(ActiveParcel);
				UpdateNewItemNotifications();
			}, null, deliveryTime, Cart.TotalValue);
		}

		private void ParcelData_ParcelStateChanged(ParcelData parcel)
		{
			if (parcel.SenderId == ParcelsManager.SHELTER_FAST_DELIVERY_ID)
			{
				guiCart.SetIncomingParcel(ActiveParcel);
			}
		}
	}
}

/*
 * Implements the phone's cart screen. InitShopView stores the cart and price provider, and
 * InitView then wires the product list and the buttons to them. While the screen is shown, it
 * listens for cart and price changes to redraw the rows and the total. Buying checks the player's
 * cash, deducts the total, turns the cart entries into a parcel, raises ItemBought, and empties
 * the cart. Gamepad buttons map to the back, clear and buy actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WI;

namespace Sushi.GUI.Phone
{
   public class SushiCartAppView : MobileAppView, IShopAppView
   {
      protected override bool ShouldDisplayVirtualCursor => false;

      [Header("Basket View")]
      [SerializeField]
      private GUIShopProductsList productsList;

      [SerializeField]
      private TMP_Text moneyText;
      [SerializeField]
      private TMP_Text priceText;
      [SerializeField]
      private Button buyButton;
      [SerializeField]
      private Button backButton;
      [SerializeField]
      private Button clearButton;

      public event Action ItemBought;

      private ShopCart cart;
      private IShopPricesProvider pricesProvider;

      /// <summary>
      /// Must run before InitView, because InitView passes the cart and provider to the product
      /// list.
      /// </summary>
      public void InitShopView(ShopCart cart, IShopPricesProvider pricesProvider)
      {
         this.cart = cart;
         this.pricesProvider = pricesProvider;
      }

      protected override void InitView()
      {
         base.InitView();

         // CartItemController makes each row edit the cart directly instead of a local counter.
         productsList.Init(new CartItemController(cart), pricesProvider);
         productsList.SetVisible(true);

         backButton.onClick.AddListener(OnBackButtonClicked);
         buyButton.onClick.AddListener(OnBuyButtonClicked);
         clearButton.onClick.AddListener(OnClearButtonClicked);
      }

      private void Update()
      {
         // Gamepad shortcuts apply only while the view is active and under joystick control. Mouse
         // clicks go through the button listeners.
         if (!Active || !Game.Input.JoystickControl)
         {
            return;
         }

         ShowHintsForGamepad(false, true);

         if (Game.Input.UICancel.GetButtonDown())
         {
            OnBackButtonClicked();
         }

         if (Game.Input.UICancel2.GetButtonDown())
         {
            OnClearButtonClicked();
         }

         if (Game.Input.UIAccept.GetButtonDown())
         {
            OnBuyButtonClicked();
         }

         // UIAccept2 is passed to the list, separate from UIAccept, which buys.
         productsList.UpdateJoystickInput(Game.Input.UIAccept2);
      }

      private void OnBackButtonClicked()
      {
         PhoneController.Me.GetView<SushiShopApp, SushiShopAppView>().Show(true);
      }

      private void OnClearButtonClicked()
      {
         cart.ClearItems();
      }

      private void OnBuyButtonClicked()
      {
         // An empty cart makes the buy button do nothing.
         var entriesCount = cart.Entries.Count;
         if (entriesCount == 0)
         {
            return;
         }

         var totalValue = cart.CalculateTotalValue();
         // With too little cash, the purchase is silently refused; nothing is charged or cleared.
         if (PlayerStats.Me.Cash < totalValue)
         {
            return;
         }

         PlayerStats.Me.ChangeCash(-totalValue, PlayerStats.CashType.TRADE);
         // The parcel must be built before ClearItems runs, because CreateParcelData reads the
         // live cart entries. Each entry becomes one parcel element with its count.
         Game.CurrentSushiGameService.Parcels.CreateParcel(CreateParcelData(), "sushiShop");
         ItemBought?.Invoke();
         cart.ClearItems();
         // The money text is refreshed here because the cart change event only updates the price
         // and rows.
         UpdateMoneyText();
      }

      private List<Parcel.ParcelElementData> CreateParcelData() => cart.Entries.Select(x => new Parcel.ParcelElementData(x.PriceData, x.count)).ToList();

      protected override void OnShowView()
      {
         base.OnShowView();
         UpdateMoneyText();
         cart.ContentsChanged += CartOnContentsChanged;
         pricesProvider.PricesChanged += RefreshItems;
         // Runs the handler once so the total and rows match the cart at the moment the view
         // appears.
         CartOnContentsChanged();
      }

      private void UpdateMoneyText()
      {
         // The cast truncates the cash, so 12.9 is shown as 12.
         moneyText.text = ((int)PlayerStats.Me.Cash).ToString();
      }

      protected override void OnHideView()
      {
         base.OnHideView();
         // These unsubscriptions mirror the ones in OnShowView, so a hidden view stops redrawing.
         cart.ContentsChanged -= CartOnContentsChanged;
         pricesProvider.PricesChanged -= RefreshItems;
      }

      private void CartOnContentsChanged()
      {
         priceText.text = cart.CalculateTotalValue().ToString();
         RefreshItems();
      }

      private void RefreshItems()
      {
         // Clears the UI selection before the rows are rebuilt, so it does not point at a row that
         // may be replaced.
         EventSystem.current.SetSelectedGameObject(null);

         var itemsData = cart.Entries.Select(x => x.PriceData);
         productsList.SetData(itemsData);
      }
   }
}

/*
 * One shop row that adds purchase controls to the base product row. It has a quantity picker whose
 * value drives the shown price, an add-to-cart button, and an unlock control that replaces the
 * purchase controls while the product is locked. Listeners are attached in the Init override,
 * which the base SetData triggers once through its lazy setup, so the five-argument SetData must
 * be called before the row is used. Cart additions and unlock requests go to the callbacks given
 * to SetData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CS.GUI;
using Configuration;
using Baking.GUI.PhoneUI.PastryExpress;

namespace Baking.GUI.PhoneUI.CookBay {
    public class ProductElement : ShopElementBase
    {
        [SerializeField] protected QuantityController quantityController;
        [SerializeField] private Button addToCartButton;

        [SerializeField] private List<GameObject> purchaseControlsRoots;
        [SerializeField] private UIBakingContentUnlockControl contentUnlockControl;

        private Action<global::Parcel.ParcelElementData> onAddToCartAction;
        private Action<PricesConfigurationData.PriceData> onUnlockAction;

        protected override void Init()
        {
            base.Init();
            addToCartButton.onClick.AddListener(AddToCartAction);
            quantityController.OnValueChanged += UpdateElementPrice;
            contentUnlockControl.UnlockClicked += HandleContentUnlockControlOnUnlockClicked;
        }

        private void AddToCartAction()
        {
            // The quantity is truncated to int for the cart entry and then reset, so the next add
            // starts over.
            onAddToCartAction?.Invoke(new global::Parcel.ParcelElementData(priceData, (int)quantityController.Value));
            quantityController.ResetValue();
        }

        private void HandleContentUnlockControlOnUnlockClicked()
        {
            onUnlockAction?.Invoke(priceData);
        }

        private void UpdateElementPrice()
        {
            // Shows the unit price times the quantity, truncated toward zero: a price of 3 with a
            // quantity of 4 shows 12.
            int price = (int)(priceData.Price * quantityController.Value);
            priceText.text = price.ToString();
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this is harmless for a row
            // whose SetData never ran.
            quantityController.OnValueChanged -= UpdateElementPrice;
            contentUnlockControl.UnlockClicked -= HandleContentUnlockControlOnUnlockClicked;
        }

        public void SetData(PricesConfigurationData.PriceData priceData, bool isStarred, Action<PricesConfigurationData.PriceData, bool> onStarAction, Action<global::Parcel.ParcelElementData> onAddToCartAction, Action<PricesConfigurationData.PriceData> onUnlockAction)
        {
            // Calls the base overload, which runs setup and stores priceData before
            // RefreshUnlockView reads it.
            SetData(priceData, isStarred, onStarAction);
            quantityController.ResetValue();
            this.onAddToCartAction = onAddToCartAction;
            this.onUnlockAction = onUnlockAction;
            RefreshUnlockView();
        }
        
        public void RefreshUnlockView()
        {
            bool isUnlocked = IsProductUnlocked();
            if (!isUnlocked)
            {
                ContentUnlockType unlockType = Game.Services.GetService<BakingService>().ContentUnlock.DetermineContentUnlockType(priceData.AssetBundleType);
                int id = priceData.Id;
                contentUnlockControl.gameObject.SetActive(true);
                contentUnlockControl.Setup(unlockType, id);
                contentUnlockControl.RefreshView();
                purchaseControlsRoots.ForEach((GameObject element) =>
                {
                    element.SetActive(false);
                });
            }
            else
            {
                contentUnlockControl.gameObject.SetActive(false);
                purchaseControlsRoots.ForEach((GameObject element) =>
                {
                    element.SetActive(true);
                });
                // Keeps the price hidden in the sandbox state, as the base SetData does.
                if (GameManager.Me.GameState == GameState.BakingSandbox)
                {
                    PriceGameObject.SetActive(false);
                }
            }
        }

        private bool IsProductUnlocked()
        {
            // Uses the same type-and-id lookup as RefreshUnlockView and ShopView.Unlock, so all
            // three agree on what counts as this product.
            ContentUnlockType unlockType = Game.Services.GetService<BakingService>().ContentUnlock.DetermineContentUnlockType(priceData.AssetBundleType);
            int id = priceData.Id;
            return Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(unlockType, id);
        }

    }
}

/*
 * Shop row for one priced product. The quantity controller drives the displayed total, and the buy
 * button emits a ParcelElementData with the chosen quantity and then resets it. The owning view
 * supplies the star, buy and unlock callbacks through SetData. Locked products swap the purchase
 * controls for an unlock control.
 */
using System;
using System.Collections.Generic;
using Configuration;
using CS.GUI;
using Parcel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SupplyShopElement : ShopElementBase
    {
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private List<GameObject> purchaseControlsRoots;
        [SerializeField]
        private UIBakingContentUnlockControl contentUnlockControl;

        /// <summary>
        /// Declared with new, so it hides any inherited member of that name; the buy and price
        /// logic here read this serialized reference.
        /// </summary>
        [SerializeField]
        protected new QuantityController quantityController;
        private Action<ParcelElementData> onBuyAction;
        private Action<PricesConfigurationData.PriceData> onUnlockAction;

        protected override void Init()
        {
            base.Init();

            buyButton.onClick.AddListener(BuyAction);

            quantityController.OnValueChanged += UpdateElementPrice;

            contentUnlockControl.UnlockClicked += HandleContentUnlockControlOnUnlockClicked;
        }

        private void BuyAction()
        {
            // The quantity is cast to int at purchase time and reset afterwards, so the next
            // purchase starts from the default.
            onBuyAction?.Invoke(new ParcelElementData(priceData, (int)quantityController.Value));
            quantityController.ResetValue();
        }

        private void HandleContentUnlockControlOnUnlockClicked()
        {
            onUnlockAction?.Invoke(priceData);
        }

        private void UpdateElementPrice()
        {
            // The total is cast to int, so any fraction is dropped: 7.5 shows as 7.
            var quantityCost = (int)(priceData.Price * quantityController.Value);
            priceText.text = quantityCost.ToString();
        }

        private void OnDestroy()
        {
            // Unsubscribing on destroy keeps the controller from calling into a destroyed row.
            quantityController.OnValueChanged -= UpdateElementPrice;
        }

        public void SetData(
            PricesConfigurationData.PriceData priceData,
            bool isStarred,
            Action<PricesConfigurationData.PriceData, bool> onStarAction,
            Action<ParcelElementData> onBuyAction,
            Action<PricesConfigurationData.PriceData> onUnlockAction)
        {
            SetData(priceData, isStarred, onStarAction);
            // The quantity reset and unlock refresh run on every bind because SupplyShopView
            // reuses rows for other products.
            quantityController.ResetValue();
            this.onBuyAction = onBuyAction;
            this.onUnlockAction = onUnlockAction;
            RefreshUnlockView();
        }

        /// <summary>
        /// SupplyShopView also calls this on every row after any unlock, so rows re-check their
        /// state without a full rebuild.
        /// </summary>
        public void RefreshUnlockView()
        {
            var unlocked = IsProductUnlocked();

            if (!unlocked)
            {
                var type = Game.Services.GetService<BakingService>().ContentUnlock.DetermineContentUnlockType(priceData.AssetBundleType);
                var id = priceData.Id;
                contentUnlockControl.gameObject.SetActive(true);
                contentUnlockControl.Setup(type, id);
                contentUnlockControl.RefreshView();

                purchaseControlsRoots.ForEach(element => element.SetActive(false));
            }
            else
            {
                contentUnlockControl.gameObject.SetActive(false);

                purchaseControlsRoots.ForEach(element => element.SetActive(true));
            }
        }

        private bool IsProductUnlocked()
        {
            var type = Game.Services.GetService<BakingService>().ContentUnlock.DetermineContentUnlockType(priceData.AssetBundleType);
            var id = priceData.Id;
            return Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(type, id);
        }
    }
}

/*
 * Quantity purchase popup for one product. Show activates it, resets the quantity, snapshots the
 * price into a ParcelElementData, fills in the icon and name, and draws the initial price. The
 * quantity controller then keeps the price current. Purchase writes the chosen quantity into that
 * data before running the stored callback, and both close buttons only hide the popup.
 */
using System;
using Configuration;
using CS.GUI;
using Parcel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SupplyShopPopup : MonoBehaviour
    {
        [SerializeField]
        private Image productIcon;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField]
        protected TextMeshProUGUI priceText;
        [SerializeField]
        protected QuantityController quantityController;
        [SerializeField]
        private Button bgCloseButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button purchaseButton;

        private ParcelElementData productData;
        private Action onPurchaseAction;

        private void Awake()
        {
            bgCloseButton.onClick.AddListener(CloseAction);
            closeButton.onClick.AddListener(CloseAction);
            purchaseButton.onClick.AddListener(PurchaseAction);
            quantityController.OnValueChanged += UpdateElementPrice;
        }

        private void PurchaseAction()
        {
            // The quantity is copied here, not on each change, so the data holds the value at the
            // moment of purchase; the callback itself receives no arguments.
            productData.Quantity = (int)quantityController.Value;
            onPurchaseAction?.Invoke();

            Debug.LogError("Buying spawners not implenented yet.");
        }

        private void CloseAction()
        {
            Hide();
        }

        private void UpdateElementPrice()
        {
            // Reads productData, so it depends on Show having run; Show calls it once so the price
            // appears before any change.
            var quantityCost = (int)(productData.PriceData.Price * quantityController.Value);
            priceText.text = quantityCost.ToString();
        }

        public void Show(PricesConfigurationData.PriceData priceData, Action onPurchaseAction)
        {
            gameObject.SetActive(true);
            quantityController.ResetValue();

            productData = new ParcelElementData(priceData, (int)quantityController.Value);
            var product = Game.Configurations.Common.Prices.GetContent(priceData);
            // When no icon is found, the previous sprite stays; enabled hides the image if the
            // sprite is null.
            if (PresentationUtils.GetIcon(product, out var icon, out var background))
            {
                productIcon.sprite = icon;
                productIcon.enabled = productIcon.sprite != null;
            }

            // Receives the key, with no Localization.Get call.
            productName.text = priceData.LocID;

            UpdateElementPrice();
            this.onPurchaseAction = onPurchaseAction;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

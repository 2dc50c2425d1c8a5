/*
 * Base row for a shop product. It shows the product's icon, name and price, hides the price in the
 * sandbox state, and keeps a star toggle whose changes go to a callback. Setup is lazy and adds
 * the star listener on the first SetData. The virtual Init lets subclasses attach their own
 * listeners at the same moment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Configuration;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class ShopElementBase : MonoBehaviour
    {
        [SerializeField] private Button starButton;
        [SerializeField] private GameObject starFill;
        
        [SerializeField] private Image productIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] protected TextMeshProUGUI priceText;
        
        [SerializeField] private GameObject separator;

        public bool IsStarred { get; set; }
        public GameObject PriceGameObject => priceText.gameObject;

        protected PricesConfigurationData.PriceData priceData;
        private Action<PricesConfigurationData.PriceData, bool> onStarAction;

        private bool initialized;

        private void CheckInit()
        {
            if (initialized) return;
            Init();
        }

        protected virtual void Init()
        {
            initialized = true;
            starButton.onClick.AddListener(ToggleStarAction);
        }

        private void ToggleStarAction()
        {
            IsStarred = !IsStarred;
            // The local state and the star fill flip first, then the callback receives the new
            // value. ShopView's callback stores it and rebuilds the list.
            starFill.SetActive(IsStarred);
            onStarAction?.Invoke(priceData, IsStarred);
        }

        public void SetData(PricesConfigurationData.PriceData priceData, bool isStarred, Action<PricesConfigurationData.PriceData, bool> onStarAction)
        {
            CheckInit();
            starFill.SetActive(isStarred);
            IsStarred = isStarred;
            
            ICost cost = Game.Configurations.Common.Prices.GetContent(priceData);
            if (PresentationUtils.GetIcon(cost, out var icon, out _))
            {
                productIcon.sprite = icon;
                // Hides the image when the lookup succeeds but returns no sprite.
                productIcon.enabled = productIcon.sprite != null;
            }
            productName.text = priceData.LocID;
            priceText.text = priceData.Price.ToString();
            if (GameManager.Me.GameState == GameState.BakingSandbox)
            {
                PriceGameObject.SetActive(false);
            }

            this.onStarAction = onStarAction;
            // priceData is stored last, so subclass code that reads it must run after this
            // overload returns.
            this.priceData = priceData;
        }

        public void ToggleSeparator(bool active)
        {
            separator.gameObject.SetActive(active);
        }
    }
}

/*
 * Defines the per-row view of the phone shop list and the two style sets it switches between. Each
 * row renders its product data, forwards quantity and add-to-cart presses to the controller given
 * in Init, and shows the count and price that controller and the price provider report.
 * Highlighting follows the EventSystem's selected object: pointer entry and button presses select
 * the row, LateUpdate syncs the style to that selection, and highlighting clears the row's
 * new-item badge. Init must supply the controller and provider before any button, count or price
 * code runs.
 */
using DSV.Defaults;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sushi.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
    /// <summary>
    /// One visual style for a row; SetVisuals copies every field onto the matching UI element.
    /// </summary>
    [Serializable]
    public class ListItemStateData
    {
        public Color textColor;
        public Sprite currencySprite;
        public Sprite iconBackgroundSprite;
        public Sprite lessButtonSprite; 
        public Sprite moreButtonSprite;
        public Sprite addCartSprite;
        public Sprite mainBackgroundSprite;
    }

    public abstract class GUIShopListItem<T> : DSVItem<T>, IPointerEnterHandler, IPointerExitHandler where T : ProductListItemData
    {
        [SerializeField] AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] Button addCartButton;
        [SerializeField] Image mainBackground;
        [SerializeField] Image iconBackground;
        [SerializeField] Image productIcon;

        [Header("Price")]
        [SerializeField] TMP_Text priceText;
        [SerializeField] Image currencyImage;

        [Header("Quantity controls")]
        [SerializeField] TMP_Text countText;
        [SerializeField] Button lessButton;
        [SerializeField] Button moreButton;

        [Header("Notification badge")]
        [SerializeField] Image newIndicator;

        [Header("State settings")] 
        [SerializeField] ListItemStateData normalStateData;
        [SerializeField] ListItemStateData highlightedStateData;
        [SerializeField] List<GameObject> objectsActiveWhenHighlighted;

        [NonSerialized] public int addToCartCount;

        IProductListItemController itemController;
        IShopPricesProvider pricesProvider;

        bool isHighlighted;

        protected override void Awake()
        {
            base.Awake();

            lessButton.onClick.AddListener(ReduceCount);
            moreButton.onClick.AddListener(IncreaseCount);
            addCartButton.onClick.AddListener(InvokeSpecialAction);

            // Passing false skips the Data branch of SetHighlighted, so only the normal style is
            // applied here.
            SetHighlighted(false);
        }

        public void Init(IProductListItemController itemController, IShopPricesProvider pricesProvider)
        {
            this.itemController = itemController;
            this.pricesProvider = pricesProvider;
        }

        void LateUpdate()
        {
            // The row counts as highlighted exactly when it is the EventSystem's selected object.
            bool isOwningEventSystem = EventSystem.current.currentSelectedGameObject == gameObject;
            if (isHighlighted != isOwningEventSystem)
            {
                // Gaining selection highlights at once, but losing it is applied only while the
                // left mouse button is up; while the button is held, the row stays highlighted and
                // the check repeats next frame.
                if (isOwningEventSystem || !Input.GetMouseButton(0))
                {
                    SetHighlighted(isOwningEventSystem);
                }
            }
        }

        public void InvokeSpecialAction()
        {
            // Selecting the row first makes LateUpdate highlight it, as in ReduceCount and
            // IncreaseCount.
            EventSystem.current.SetSelectedGameObject(gameObject);
            itemController.SpecialAction<T>(this);
        }

        public void ReduceCount()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
            // The controller reports whether the count changed; the text is redrawn only then.
            if (itemController.ReduceCount<T>(this))
                UpdateCountText();
        }

        public void IncreaseCount()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
            if (itemController.IncreaseCount<T>(this))
                UpdateCountText();
        }

        protected override void ApplyValues(int index, T data)
        {
            addToCartCount = 1;

            newIndicator.enabled = data.IsNew;

            UpdateCountText();

            productIcon.sprite = data.GetIcon();
            productName.text = data.LocId;
        }

        int GetCount()
        {
            return itemController.GetCount<T>(this);
        }

        public void UpdateCountText()
        {
            int count = GetCount();
            countText.text = count.ToString();
            // The price is the unit price times the count, with at least one unit shown: price 5
            // and count 3 gives 15, while count 0 still gives 5.
            priceText.text = (pricesProvider.GetPrice(Data.PriceData) * Mathf.Max(1, count)).ToString();
        }

        public void SetHighlighted(bool value)
        {
            if (value)
            {
                // Highlighting clears the product's badge in the notification service, not just
                // the indicator on this row.
                Data.ClearNew();
                newIndicator.enabled = false;
            }

            isHighlighted = value;
            SetVisuals(value ? highlightedStateData : normalStateData);

            // These objects follow isHighlighted and are shown only in the highlighted state.
            foreach (var o in objectsActiveWhenHighlighted)
            {
                o.SetActive(isHighlighted);
            }
        }

        void SetVisuals([NotNull] ListItemStateData data)
        {
            productName.color = data.textColor;
            countText.color = data.textColor;
            priceText.color = data.textColor;

            currencyImage.sprite = data.currencySprite;
            iconBackground.sprite = data.iconBackgroundSprite;

            lessButton.image.sprite = data.lessButtonSprite;
            moreButton.image.sprite = data.moreButtonSprite;

            addCartButton.image.sprite = data.addCartSprite;

            mainBackground.sprite = data.mainBackgroundSprite;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Clears the selection only if this row owns it, so a selection that already moved to
            // another row is kept.
            if (EventSystem.current.currentSelectedGameObject == gameObject)
                EventSystem.current.SetSelectedGameObject(null);

            // Unhighlights directly instead of waiting for LateUpdate, which would keep the
            // highlight while the mouse button is down.
            SetHighlighted(false);
        }
    }
}

/*
 * Shows the items of one parcel as a scrolling list under a summary row, along with the shop
 * cart's item count. SetData stores the parcel and rebuilds the list at once. The cart count is
 * written only when the cart raises its change event, which InitView subscribes to and OnDestroy
 * unsubscribes from. List rows come from a pool that grows to fit the largest parcel seen and
 * never shrinks, and surplus rows are deactivated. OrdersView.OrderDetailsAction shows this view
 * and then calls SetData.
 */
using System.Collections.Generic;
using BaseInput = UnityEngine.Object;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CS.GUI;
using Input = UnityEngine.Input;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class OrderDetailsView : MobileAppView
    {
        [SerializeField] private TextMeshProUGUI inCartCount;
        [SerializeField] private OrderDetailsElement orderDetailsPrefab;
        [SerializeField] private RectTransform spawningParent;
        [SerializeField] private OrderElement orderDetailsStaticContent;
        [SerializeField] private Scrollbar scroll;

        /// <summary>
        /// Holds the parcel currently displayed and is null until SetData runs. UpdateView reads it
        /// without a check, so SetData must come first.
        /// </summary>
        private global::Parcel.ParcelData parcel;

        private List<OrderDetailsElement> spawnedElements = new List<OrderDetailsElement>();

        private float scrollSpeed = 10f;

        protected override void InitView()
        {
            base.InitView();
            Game.Services.GetService<BakingService>().ShopCart.OnShopCartChange += OnShopCartChange;
        }

        private void OnDestroy()
        {
            var bakingService = Game.Services.GetService<BakingService>();
            if (bakingService != null && bakingService.ShopCart != null)
            {
                bakingService.ShopCart.OnShopCartChange -= OnShopCartChange;
            }
        }

        public void SetData(global::Parcel.ParcelData parcel)
        {
            this.parcel = parcel;
            UpdateView(null);
        }

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scroll,scrollSpeed);
            }
        }
        private void UpdateView(TimeManager timeManager)
        {
            // Only the shortfall is instantiated: with 2 pooled rows and a 5-item parcel, 3 rows
            // are added, and a negative count skips the loop.
            int count = parcel.ItemsInParcel.Count - spawnedElements.Count;
            for (int i = 0; i < count; i++)
            {
                var element = Instantiate(orderDetailsPrefab, spawningParent);
                spawnedElements.Add(element);
            }

            for (int i = 0; i < spawnedElements.Count; i++)
            {
                if (i < parcel.ItemsInParcel.Count)
                {
                    spawnedElements[i].gameObject.SetActive(true);
                    spawnedElements[i].SetData((parcel.ItemsInParcel[i]), UnityEngine.Random.Range(0.0f, 1.0f) > 0.85);
                    // The last visible row hides its separator, so a 3-item list shows separators
                    // on rows 0 and 1 only.
                    spawnedElements[i].ToggleSeparator(i < parcel.ItemsInParcel.Count - 1);
                }
                else
                {
                    spawnedElements[i].gameObject.SetActive(false);
                }
            }

            SetStaticContentData();
        }
        

        private void OnShopCartChange()
        {
            inCartCount.text = Game.Services.GetService<BakingService>().ShopCart.TotalCount.ToString();
        }

        private void SetStaticContentData()
        {
            // Reuses the order summary element with number 0 and no details callback, so its info
            // button does nothing here.
            orderDetailsStaticContent.SetData(0, parcel, null);
        }
    }
}

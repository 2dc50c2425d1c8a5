/*
 * Lists every parcel not yet received, newest first, shows a placeholder when there are none, and
 * opens the details view when a row's info button is clicked. The list and the cart count are
 * rebuilt on show and on Refresh. The cart count alone also follows the cart's change event, which
 * InitView subscribes to and OnDestroy removes. Rows are pooled and only grow in number.
 * OnPushNotification raises the push-notification flag and MarkAsRead clears it.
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
    public class OrdersView : MobileAppView, IPushNotification
    {
        [SerializeField] private TextMeshProUGUI inCartCount;
        [SerializeField] private OrderElement orderElementPrefab;
        [SerializeField] private RectTransform spawningParent;
        [SerializeField] private GameObject noOrdersInfo;
        [SerializeField] private Scrollbar scroll;

        private float scrollSpeed = 10f;
        
        private List<OrderElement> spawnedElements = new List<OrderElement>();
        /// <summary>
        /// Holds a snapshot of the unreceived parcels, replaced by a new list on each UpdateView.
        /// </summary>
        private List<global::Parcel.ParcelData> parcels = new List<global::Parcel.ParcelData>();

        public bool PushedNotification { get; private set; }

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

        protected override void OnShowView()
        {
            base.OnShowView();
            UpdateView();
        }

        public override void Refresh()
        {
            base.Refresh();
            UpdateView();
        }


        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scroll,scrollSpeed);
            }
        }

        private void UpdateView()
        {
            OnShopCartChange();
            // FindAll returns a new list, so later changes to the game's parcel list are not seen
            // until the next rebuild.
            parcels = Game.CurrentBakingGameService.Parcels.Parcels.FindAll(x => x.ParcelState != global::Parcel.ParcelState.Received);
            noOrdersInfo.SetActive(parcels.Count == 0);
            int count = parcels.Count - spawnedElements.Count;
            for (int i = 0; i < count; i++)
            {
                var element = Instantiate(orderElementPrefab, spawningParent);
                spawnedElements.Add(element);
            }

            for (int i = 0; i < spawnedElements.Count; i++)
            {
                if (i < parcels.Count)
                {
                    spawnedElements[i].gameObject.SetActive(true);
                    // Rows are filled in reverse: with 3 parcels, row 0 shows parcels[2] numbered
                    // 3 and row 2 shows parcels[0] numbered 1.
                    spawnedElements[i].SetData(parcels.Count - i, parcels[parcels.Count - i - 1], OrderDetailsAction);
                }
                else
                {
                    spawnedElements[i].gameObject.SetActive(false);
                }
            }
        }

        private void OnShopCartChange()
        {
            inCartCount.text = Game.Services.GetService<BakingService>().ShopCart.TotalCount.ToString();
        }

        public void OrderDetailsAction(global::Parcel.ParcelData parcel)
        {
            // Shows the details view before handing it the parcel, and both calls look up the same
            // view through PhoneController.
            PhoneController.Me.GetView<CookBayApp, OrderDetailsView>().Show();
            PhoneController.Me.GetView<CookBayApp, OrderDetailsView>().SetData(parcel);
        }

        public void OnPushNotification()
        {
            PushedNotification = true;
        }

        public void MarkAsRead()
        {
            PushedNotification = false;
        }
    }
}

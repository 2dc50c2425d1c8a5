/*
 * Fills one order summary row with a parcel's number, item count, total price and delivery
 * progress, and forwards clicks on its optional info button to a callback with that parcel. Setup
 * runs lazily on the first SetData, so the click listener is added once however often the row is
 * reused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class OrderElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI orderNumber;
        [SerializeField] private OrderProgress orderProgress;
        [SerializeField] private TextMeshProUGUI itemsCount;
        [SerializeField] private TextMeshProUGUI priceValue;
        [SerializeField] private Button infoButton;

        private bool initialized;
        private global::Parcel.ParcelData parcel;
        private Action<global::Parcel.ParcelData> onShowDetailsAction;

        protected virtual void Init()
        {
            initialized = true;
            infoButton?.onClick.AddListener(ShowDetailsAction);
        }

        private void ShowDetailsAction()
        {
            onShowDetailsAction?.Invoke(parcel);
        }

        private void CheckInit()
        {
            // Prevents a second click listener from being added when a pooled row receives SetData
            // again.
            if (initialized) return;
            Init();
        }

        public void SetData(int number, global::Parcel.ParcelData parcel, Action<global::Parcel.ParcelData> onShowDetailsAction)
        {
            CheckInit();
            // The number label is optional, and OrderDetailsView passes 0 here.
            if (orderNumber != null)
                orderNumber.text = number.ToString();
            this.parcel = parcel;
            this.onShowDetailsAction = onShowDetailsAction;

            itemsCount.text = parcel.ItemsCount.ToString();
            priceValue.text = parcel.TotalPrice.ToString();

            orderProgress.SetData(parcel);
        }
    }
}

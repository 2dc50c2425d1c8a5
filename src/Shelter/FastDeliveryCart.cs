/*
 * Holds the fast-delivery cart: a list of priced trade entries plus a running total. AddItem
 * either merges repeated price data into an existing entry or creates a new cart entry whose
 * action is RemoveItemFromCart. Removal therefore goes through the quantity popup stored by
 * Initialize, so Initialize must run before any removal. Additions and removals adjust TotalValue
 * step by step, while Empty rebuilds it from scratch. ConvertToParcel turns the entries into
 * parcel data but leaves the cart as it is.
 */
using Configuration;
using Shelter.GUI.CaravanTrade;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shelter
{
    public class FastDeliveryCart
    {
        /// <summary>
        /// Entries are matched by PriceData reference, so each price data appears here at most
        /// once.
        /// </summary>
        private readonly List<GUICaravanTradeListElementWithPriceData> items = new List<GUICaravanTradeListElementWithPriceData>();
        public IReadOnlyList<GUICaravanTradeListElementWithPriceData> Items => items;

        public event Action<GUICaravanTradeListElementData> ItemAdded;
        public event Action<GUICaravanTradeListElementData> ItemRemoved;
        public event Action HandleItemAddedSound;
        public event Action HandleItemRemovedSound;

        public event Action<float> ValueChanged;
        private float cartValue;
        public float TotalValue
        {
            get => cartValue;
            set
            {
                // Changes within Mathf.Approximately tolerance are dropped, so ValueChanged fires
                // only on a real change; setting 17 when the total is already 17 raises nothing.
                if (Mathf.Approximately(cartValue, value)) { return; }

                cartValue = value;
                ValueChanged?.Invoke(value);
            }
        }

        private GUICaravanTradeQuantityPopup quantityPopup;

        public void Initialize(GUICaravanTradeQuantityPopup quantityPopup)
        {
            this.quantityPopup = quantityPopup;
        }


        public void Empty()
        {
            // Clearing raises no ItemRemoved events; listeners only learn of the new total through
            // ValueChanged.
            items.Clear();
            RecalculateCartValue();
        }


        public void ConvertToParcel()
        {
            var dataList = new List<Parcel.ParcelElementData>();

            foreach (var item in items)
            {
                dataList.Add(new Parcel.ParcelElementData(item.PriceData, item.Quantity));
            }

            Game.CurrentShelterGameService.Parcels.CreateParcel(dataList, "SHELTER_FD");
        }


        private void RecalculateCartValue()
        {
            float value = 0f;

            foreach (var item in items)
            {
                // Example: 2 of discounted price 3.5 plus 1 of price 4 gives a total of 11.
                value += item.Quantity * item.DiscountedPrice;
            }

            TotalValue = value;
        }

        public void AddItem(GUICaravanTradeListElementWithPriceData itemToAdd, int count)
        {
            AddItem(itemToAdd.PriceData, count, itemToAdd.HiddenPriceMultiplier);
        }

        public void AddItem(PricesConfigurationData.PriceData priceData, int count, float priceMultiplier)
        {
            // When the price data is already in the cart, only its quantity grows; priceMultiplier
            // is ignored and the existing entry keeps its own multiplier.
            GUICaravanTradeListElementWithPriceData element = items.Find(x => x.PriceData == priceData);

            if (element != null)
            {
                element.VirtualQuantity += count;
                element.TriggerUpdate();
            }
            else
            {
                element = new GUICaravanTradeListElementWithPriceData(
                priceData: priceData,
                ownership: ShopItemOwnership.Cart,
                action: RemoveItemFromCart,
                count: count);

                element.HiddenPriceMultiplier = priceMultiplier;
                items.Add(element);

                ItemAdded?.Invoke(element);
            }

            HandleItemAddedSound?.Invoke();

            // The element's discounted price is read after the entry is set up; for example, a
            // total of 10 plus 2 at 3.5 becomes 17.
            TotalValue += element.DiscountedPrice * count;
        }

        private void RemoveItemFromCart(GUICaravanTradeListElementWithPriceData elementData)
        {
            // The count to remove comes from DetermineCount, using the popup stored by Initialize;
            // the removal itself runs in the callback.
            GUICaravanTradeWindowTab.DetermineCount(quantityPopup, elementData, -1, "save_remove", count =>
            {
                void RemoveItem(int count)
                {
                    elementData.VirtualQuantity -= count;

                    // The entry leaves the cart and raises ItemRemoved only once its Quantity
                    // reaches zero after the decrease; otherwise it just refreshes.
                    if (elementData.Quantity == 0)
                    {
                        items.Remove(elementData);
                        ItemRemoved?.Invoke(elementData);
                    }
                    else
                    {
                        elementData.TriggerUpdate();
                    }

                    TotalValue -= elementData.DiscountedPrice * count;
                }

                RemoveItem(count);
                HandleItemRemovedSound?.Invoke();
            }, isBuying: true);
        }
    }
}

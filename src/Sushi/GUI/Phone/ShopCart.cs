/*
 * Keeps the shopping cart as a list of entries, one per distinct price data as matched by
 * PriceData.Is, each with a quantity. Adds, removals and clears raise ContentsChanged, and totals
 * are priced through the provider at call time, so a price change alters the next total.
 */
using Configuration;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi.GUI.Phone
{
    public class ShopBasketEntry
    {
        public PricesConfigurationData.PriceData PriceData { get; }
        /// <summary>
        /// Starts at 0; the cart changes it through AddItems and RemoveItems.
        /// </summary>
        public int count;

        public ShopBasketEntry(PricesConfigurationData.PriceData priceData)
        {
            PriceData = priceData;
        }
    }

    public class ShopCart
    {
        public event System.Action ContentsChanged;

        public int DistinctItemCount => entries.Count;

        public IReadOnlyList<ShopBasketEntry> Entries => entries;
        readonly List<ShopBasketEntry> entries = new List<ShopBasketEntry>();

        readonly IShopPricesProvider pricesProvider;

        public ShopCart(IShopPricesProvider pricesProvider)
        {
            this.pricesProvider = pricesProvider;
        }

        public void AddItems(PricesConfigurationData.PriceData priceData, int count)
        {
            // A zero count returns before any entry is created or the event fires.
            if (count == 0)
                return;

            if (!TryFindEntry(priceData, out var entry))
            {
                entry = new ShopBasketEntry(priceData);
                entries.Add(entry);
            }

            entry.count += count;
            ContentsChanged?.Invoke();
        }

        public void RemoveItems(PricesConfigurationData.PriceData priceData, int count, int minCount)
        {
            if (!TryFindEntry(priceData, out var entry))
                return;

            // The count is clamped to minCount and the entry is dropped only when it reaches 0:
            // with 3 items, removing 5 gives 0 and drops the entry at minCount 0, but leaves 1 at
            // minCount 1.
            entry.count = Mathf.Max(minCount, entry.count - count);

            if (entry.count == 0)
                entries.Remove(entry);

            // Fires whenever the entry exists, even if the clamp left the count unchanged.
            ContentsChanged?.Invoke();
        }

        public void ClearItems(PricesConfigurationData.PriceData priceData)
        {
            if (!TryFindEntry(priceData, out var entry))
                return;

            entries.Remove(entry);
            ContentsChanged?.Invoke();
        }

        public void ClearItems()
        {
            if (entries.Count == 0)
                return;

            entries.Clear();
            ContentsChanged?.Invoke();
        }

        public int CalculateTotalValue()
        {
            int total = 0;
            foreach (var entry in entries)
            {
                // Example: 2 of an item at price 7 plus 1 at price 3 totals 17.
                total += pricesProvider.GetPrice(entry.PriceData) * entry.count;
            }
            return total;
        }

        public bool TryFindEntry(PricesConfigurationData.PriceData pd, out ShopBasketEntry result)
        {
            foreach (var entry in entries)
            {
                if (entry.PriceData.Is(pd))
                {
                    result = entry;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }
}

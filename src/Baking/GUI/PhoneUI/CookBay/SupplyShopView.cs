/*
 * Phone shop listing the products of the selected product spawner's shop tab in a pool of reused
 * rows, starred first and then by name. Rows call back here to buy, unlock or star. A purchase
 * deducts cash, creates a product spawner and closes the phone window. An unlock refreshes every
 * row, and a star change rebuilds the whole sorted list. OnUpdateView fires after each rebuild.
 */
using WI;
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.ProductSpawner;
using CS.GUI;
using Parcel;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SupplyShopView : MobileAppView
    {
        [SerializeField]
        private SupplyShopElement elementPrefab;
        [SerializeField]
        private RectTransform spawningParent;
        [SerializeField]
        private SupplyShopPopup popup;
        [SerializeField]
        private Scrollbar scroll;

        public override bool HideOnPhoneClose => true;

        public List<SupplyShopElement> SpawnedElements { get; private set; } = new List<SupplyShopElement>();
        private float scrollSpeed = 10f;

        public event Action OnUpdateView;

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scroll, scrollSpeed);
            }
        }

        private void UpdateView(List<global::Configuration.PricesConfigurationData.PriceData> productsToDisplay)
        {
            // Sorting descending on a bool puts starred products first: unstarred Flour and Butter
            // with starred Sugar sort to Sugar, Butter, Flour.
            var orderedByStarProductData = productsToDisplay
                .OrderByDescending(x => Game.Services.GetService<BakingService>().Shop.IsProductStarred(x))
                .ThenBy(x => x.Name)
                .ToList();

            // Rows are created only when there are more products than rows, and are deactivated,
            // not destroyed, when there are fewer.
            for (var i = orderedByStarProductData.Count - SpawnedElements.Count; i > 0; i--)
            {
                var spawnedElement = Instantiate(elementPrefab, spawningParent);
                SpawnedElements.Add(spawnedElement);
            }

            for (var i = 0; i < SpawnedElements.Count; i++)
            {
                if (i < orderedByStarProductData.Count)
                {
                    SpawnedElements[i].gameObject.SetActive(true);
                    SpawnedElements[i].SetData(
                        orderedByStarProductData[i],
                        Game.Services.GetService<BakingService>().Shop.IsProductStarred(orderedByStarProductData[i]),
                        MarkProductAsStarred,
                        OnBuy,
                        Unlock);

                    // Every visible row but the last gets a separator: with 3 products, rows 0 and
                    // 1 do.
                    SpawnedElements[i].ToggleSeparator(i < orderedByStarProductData.Count - 1);
                }
                else
                {
                    SpawnedElements[i].gameObject.SetActive(false);
                }
            }

            OnUpdateView?.Invoke();
        }

        private void OnBuy(ParcelElementData data)
        {
            // Cost is unit price times quantity, for example 5 × 4 = 20; if cash is short, nothing
            // happens and the window stays open.
            if (PlayerStats.Me.Cash >= data.PriceData.Price * data.Quantity)
            {
                // Cash is deducted in the currency mapped from the product's AssetBundleType.
                PlayerStats.Me.ChangeCash(-1f * data.PriceData.Price * data.Quantity, CashTypeExtensions.AssetBundleTypeToCashType(data.PriceData.AssetBundleType));
                ProductSpawnerManager.Me.CreateProductSpawner(data);
                PhoneController.Me.HideWindow();
            }
        }

        private void Unlock(global::Configuration.PricesConfigurationData.PriceData data)
        {
            var type = Game.Services.GetService<BakingService>().ContentUnlock.DetermineContentUnlockType(data.AssetBundleType);
            var id = data.Id;
            Game.Services.GetService<BakingService>().ContentUnlock.UnlockForBakePoints(type, id);

            // Refreshes every pooled row, inactive ones included, instead of rebuilding the list.
            SpawnedElements.ForEach(element => element.RefreshUnlockView());
        }

        private void MarkProductAsStarred(global::Configuration.PricesConfigurationData.PriceData product, bool starred)
        {
            Game.Services.GetService<BakingService>().Shop.SetProductStar(product, starred);
            UpdateView(GetPriceDataCollection());
        }

        private List<global::Configuration.PricesConfigurationData.PriceData> GetPriceDataCollection()
        {
            // Needs a selected product spawner, since the tab is read from it on every rebuild.
            var tab = ProductSpawnerManager.Me.SelectedProductSpawner.ShopTab;
            return Game.Services.GetService<BakingService>().Shop.GetAvailableProducts(tab);
        }

        protected override void OnShowView()
        {
            // The list is rebuilt on every show, so it follows whichever spawner is selected at
            // that time.
            base.OnShowView();
            UpdateView(GetPriceDataCollection());
        }
    }
}

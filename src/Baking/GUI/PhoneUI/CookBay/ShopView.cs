/*
 * Product catalogue with four tabs. Each rebuild takes the selected tab's available products,
 * sorts them with starred ones first, and fills a pooled list of product rows wired to star,
 * add-to-cart and unlock callbacks. Rebuilds happen on the first InitView, on a tab click that
 * changes the selection, and after every star toggle, and OnUpdateView fires after each one. The
 * cart count is refreshed on every rebuild and on the cart's change event, which is subscribed
 * only if the baking service exists.
 */
using System;
using System.Collections.Generic;
using BaseInput = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CS.GUI;
using Configuration;
using Input = UnityEngine.Input;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class ShopView : MobileAppView
    {
        [SerializeField] private TextMeshProUGUI inCartCount;
        [SerializeField] private GUIButtonGroup tabs;
        [SerializeField] private ProductElement productElementPrefab;
        [SerializeField] private RectTransform spawningParent;
        [SerializeField] private Scrollbar scroll;

        private float scrollSpeed = 10f;
        private int currentTab;
        
        /// <summary>
        /// Pool of rows, grown to fit the largest list shown and never shrunk; rows past the
        /// current list stay inactive.
        /// </summary>
        public List<ProductElement> SpawnedShopElements { get; private set; } = new List<ProductElement>();

        /// <summary>
        /// Raised at the end of each rebuild, after every row has its data.
        /// </summary>
        public event Action OnUpdateView;

        protected override void InitView()
        {
            base.InitView();
            currentTab = tabs.SelectedIndex;
            // Every tab button calls the unforced refresh, which ignores clicks on the tab already
            // selected.
            tabs.AddListenerToButtons(() => RefreshView());
            if (Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.ShopCart.OnShopCartChange += OnShopCartChange;
            }
            // OnShopCartChange itself uses GetService, so this line expects the baking service to
            // exist even though the subscription above checks for it.
            OnShopCartChange();
            // Forced, since the tab is unchanged since currentTab was stored above.
            RefreshView(true);
        }

        private void UpdateView(List<PricesConfigurationData.PriceData> productsToDisplay)
        {
            OnShopCartChange();
            // Sorting by a bool in descending order puts true first. Starred A (order 5),
            // unstarred B (order 1) and starred C (order 2) become C, A, B, and Name breaks ties
            // in ShopOrder.
            var products = productsToDisplay.OrderByDescending(x => Game.Services.GetService<BakingService>().Shop.IsProductStarred(x)).ThenBy(x => x.ShopOrder).ThenBy(x => x.Name).ToList();
            int count = products.Count - SpawnedShopElements.Count;
            for (int i = 0; i < count; i++)
            {
                var element = Instantiate(productElementPrefab, spawningParent);
                SpawnedShopElements.Add(element);
            }

            for (int i = 0; i < SpawnedShopElements.Count; i++)
            {
                if (i < products.Count)
                {
                    SpawnedShopElements[i].gameObject.SetActive(true);
                    SpawnedShopElements[i].SetData(
                        products[i],
                        Game.Services.GetService<BakingService>().Shop.IsProductStarred(products[i]),
                        MarkProductAsStarred,
                        AddToCart,
                        Unlock);
                    SpawnedShopElements[i].ToggleSeparator(i < products.Count - 1);
                }
                else
                {
                    SpawnedShopElements[i].gameObject.SetActive(false);
                }
            }

            OnUpdateView?.Invoke();
        }
        

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scroll, scrollSpeed); 
            }
        }

        private void MarkProductAsStarred(PricesConfigurationData.PriceData product, bool starred)
        {
            Game.Services.GetService<BakingService>().Shop.SetProductStar(product, starred);
            // Forced because the tab has not changed, while the new star state moves the product
            // in the sort order.
            RefreshView(true);
        }

        private void RefreshView(bool force = false)
        {
            // Skipped when the tab is unchanged, unless forced by the first build or a star toggle.
            if (currentTab == tabs.SelectedIndex && !force) return;
            currentTab = tabs.SelectedIndex;
            UpdateView(GetCurrentTabPriceDataCollection());
        }

        private void AddToCart(global::Parcel.ParcelElementData data)
        {
            Game.Services.GetService<BakingService>().ShopCart.AddProductToCart(data);
        }

        private void Unlock(PricesConfigurationData.PriceData data)
        {
            ContentUnlockType unlockType = Game.Services.GetService<BakingService>().ContentUnlock.DetermineContentUnlockType(data.AssetBundleType);
            int id = data.Id;
            Game.Services.GetService<BakingService>().ContentUnlock.UnlockForBakePoints(unlockType, id);
            // Refreshes all pooled rows, inactive ones included, not just the row that was
            // clicked.
            SpawnedShopElements.ForEach((ProductElement element) =>
            {
                element.RefreshUnlockView();
            });
        }

        private List<PricesConfigurationData.PriceData> GetCurrentTabPriceDataCollection()
        {
            List<PricesConfigurationData.PriceData> retVal = null;
            // Tabs 0, 1 and 3 each map to one shop tab, and tab 2 maps to tools and containers
            // together. Any other index returns null, which UpdateView cannot sort, so the tab
            // group must not exceed four buttons.
            switch (tabs.SelectedIndex)
            {
                case 0:
                    retVal = Game.Services.GetService<BakingService>().Shop.GetAvailableProducts(PricesConfigurationData.ShopTab.BakingProducts);
                    break;
                case 1:
                    retVal = Game.Services.GetService<BakingService>().Shop.GetAvailableProducts(PricesConfigurationData.ShopTab.Forms);
                    break;
                case 2:
                    retVal = Game.Services.GetService<BakingService>().Shop.GetAvailableProducts(PricesConfigurationData.ShopTab.Tools, PricesConfigurationData.ShopTab.Containers);
                    break;
                case 3:
                    retVal = Game.Services.GetService<BakingService>().Shop.GetAvailableProducts(PricesConfigurationData.ShopTab.Misc);
                    break;
            }

            return retVal;
        }

        private void OnShopCartChange()
        {
            inCartCount.text = Game.Services.GetService<BakingService>().ShopCart.TotalCount.ToString();
        }
        
        private void OnDestroy()
        {
            // Unsubscribes only if the service can still be found, matching the conditional
            // subscription in InitView.
            if (Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.ShopCart.OnShopCartChange -= OnShopCartChange;
            }
        }
    }
}

/*
 * Runs the main shop screen: it precomputes each tab's price entries once, shows the active tab's
 * unlocked items in either the fish list or the products list, and lets the player move items into
 * the shared cart and jump to the cart view. Tab badges come from the notification service, items
 * refresh when the provider reports a price change, and on a gamepad the tab, cart and row
 * controls are read each frame. A tab requested while the view is hidden is queued and applied on
 * the next show.
 */
using Baking.GUI.PhoneUI;
using DSV.Defaults;
using JetBrains.Annotations;
using Sushi.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using TMPro;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WI;

namespace Sushi.GUI.Phone
{
    public class SushiShopAppView : MobileAppView, IShopAppView
    {
        protected override bool ShouldDisplayVirtualCursor => false;

        [Header("Sushi Shop App")]
        [SerializeField] GUIShopTabs tabs;
        [SerializeField] GUIShopProductsList productsList;
        [SerializeField] GUIShopProductsList fishList;
        [SerializeField] TMP_Text moneyText;
        [SerializeField] GUICartCounter cartCounter;
        [SerializeField] Button showCartButton;

        TabNotificationBadgesController badgesController;
        ShopCart cart;
        IShopPricesProvider pricesProvider;
        HashSet<int> fishIds;
        ShopTab? queuedShowTab;

        Dictionary<ShopTab, List<PricesConfigurationData.PriceData>> tabContents;

        /// <summary>
        /// The Utensils tab merges four configuration tabs; Products and Fish are built by their
        /// own cases in InitializeContentsDictionary instead.
        /// </summary>
        readonly Dictionary<ShopTab, PricesConfigurationData.ShopTab[]> tabsMapping = new Dictionary<ShopTab, PricesConfigurationData.ShopTab[]>()
        {
            [ShopTab.Spices] = new[] { PricesConfigurationData.ShopTab.Spices },
            [ShopTab.Liquids] = new[] { PricesConfigurationData.ShopTab.Liquids },
            [ShopTab.Utensils] = new[] { PricesConfigurationData.ShopTab.Utensils, PricesConfigurationData.ShopTab.Tools, PricesConfigurationData.ShopTab.Containers, PricesConfigurationData.ShopTab.Misc },
        };

        protected override void InitView()
        {
            base.InitView();

            // Built before the tab contents, whose filters read it while the lists are
            // materialized.
            fishIds = new HashSet<int>(Game.Configurations.Sushi.Progression.FishProductIds);

            InitializeContentsDictionary();

            showCartButton.onClick.AddListener(GoToCart);
            tabs.SelectedChanged += TabsOnSelectedChanged;

            // The cart and provider here are the ones stored by InitShopView; both lists share one
            // controller.
            var itemController = new ShopItemController(cart);
            productsList.Init(itemController, pricesProvider);
            fishList.Init(itemController, pricesProvider);

            // Created after the contents dictionary, since PrepareTabBadgesDictionary reads it.
            badgesController = new TabNotificationBadgesController(
                Game.CurrentSushiGameService.Notifications,
                index => tabs.TabButtons[index],
                PrepareTabBadgesDictionary()
            );
        }

        public void DisplayTab(ShopTab tab)
        {
            // Requesting the tab that is already active does nothing, and leaves any queued tab in
            // place.
            if (tabs.ActiveShopTab == tab)
                return;

            if (Active)
            {
                tabs.SelectTab(tab);
                queuedShowTab = null;
            }
            else
            {
                // While inactive the tab is only remembered; OnShowView selects it.
                queuedShowTab = tab;
            }
        }

        void Update()
        {
            if (!Active || !Game.Input.JoystickControl)
                return;

            ShowHintsForGamepad(false, true, false);

            if (Game.Input.UITabs.GetButtonDown(AxisRange.Negative))
                tabs.SelectPrevious(true);
            else if (Game.Input.UITabs.GetButtonDown(AxisRange.Positive))
                tabs.SelectNext(true);

            if (Game.Input.UIAccept2.GetButtonDown())
                GoToCart();

            (tabs.ActiveShopTab == ShopTab.Fish ? fishList : productsList).UpdateJoystickInput(Game.Input.UIAccept);
        }

        void GoToCart()
        {
            // Clearing the selection lets the highlighted row return to its normal style.
            EventSystem.current.SetSelectedGameObject(null);
            PhoneController.Me.GetView<SushiShopApp, SushiCartAppView>().Show(true);
        }

        public void InitShopView(ShopCart cart, IShopPricesProvider pricesProvider)
        {
            this.cart = cart;
            this.pricesProvider = pricesProvider;
            cartCounter.Init(cart);
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // Paired with the unsubscribe in OnHideView, so only a showing view refreshes on price
            // changes.
            pricesProvider.PricesChanged += RefreshItems;
            cartCounter.SetEnabled(true);
            // The cash value is cast to int, dropping any fraction.
            moneyText.text = ((int) PlayerStats.Me.Cash).ToString();

            if (queuedShowTab != null)
            {
                tabs.SelectTab(queuedShowTab.Value);
                queuedShowTab = null;
            }
            else
            {
                // Without a queued tab the current tab is refreshed directly.
                TabsOnSelectedChanged();
            }

            badgesController.Enable();
        }

        protected override void OnHideView()
        {
            base.OnHideView();
            pricesProvider.PricesChanged -= RefreshItems;
            cartCounter.SetEnabled(false);
            badgesController.Disable();
        }


        void TabsOnSelectedChanged()
        {
            RefreshItems();
        }

        void RefreshItems()
        {
            // Deselecting first keeps a row from the old contents selected across the refresh.
            EventSystem.current.SetSelectedGameObject(null);

            var activeShopTab = tabs.ActiveShopTab;

            var items = GetItems(activeShopTab);
            // The filter is lazy; it runs when SetData enumerates it, against the current unlock
            // state.
            var unlocked = FilterUnlocked(items, activeShopTab);

            if (activeShopTab == ShopTab.Fish)
            {
                productsList.SetVisible(false);
                fishList.SetData(unlocked);
                fishList.SetVisible(true);
            }
            else
            {
                fishList.SetVisible(false);
                productsList.SetData(unlocked);
                productsList.SetVisible(true);
            }
        }

        IEnumerable<PricesConfigurationData.PriceData> GetItems(ShopTab tab)
        {
            return tabContents[tab];
        }

        IEnumerable<PricesConfigurationData.PriceData> FilterUnlocked(IEnumerable<PricesConfigurationData.PriceData> priceDatas, ShopTab activeShopTab)
        {
            // Utensils are listed whether or not the product manager marks them unlocked; other
            // tabs show only unlocked items.
            if (activeShopTab == ShopTab.Utensils)
                return priceDatas;

            return priceDatas
                .Where(x => ProductsManager.Me.IsProductUnlocked(x.Id));
        }

        void InitializeContentsDictionary()
        {
            // Products come from the current kitchen's products tab minus every fish id, fish come
            // from all price data regardless of kitchen, and other tabs map through tabsMapping.
            IEnumerable<PricesConfigurationData.PriceData> GetTabContents(ShopTab tab)
            {
                string cuisineId = GameManager.Me.KitchenID;
                var pricesConfigurationData = Game.Configurations.Common.Prices.PricesConfigurationData;
                var all = pricesConfigurationData.PriceDataCollection;
                switch (tab)
                {
                    case ShopTab.Products:
                        return pricesConfigurationData.Filter(cuisineId, PricesConfigurationData.ShopTab.Products).Where(x => !fishIds.Contains(x.Id));

                    case ShopTab.Fish:                        
                        return all.Where(x => fishIds.Contains(x.Id));

                    default:
                        return pricesConfigurationData.Filter(cuisineId, tabsMapping[tab]);
                }
            }

            tabContents = new Dictionary<ShopTab, List<PricesConfigurationData.PriceData>>();
            foreach (ShopTab tab in Enum.GetValues(typeof(ShopTab)))
            {
                // Each tab's query is copied into a list here, so contents reflect the kitchen id
                // and configuration at initialization time.
                tabContents.Add(tab, new List<PricesConfigurationData.PriceData>(GetTabContents(tab)));
            }
        }

        Dictionary<int, IReadOnlyList<NotificationBadgeId>> PrepareTabBadgesDictionary()
        {
            var result = new Dictionary<int, IReadOnlyList<NotificationBadgeId>>();

            for (int index = 0; index < tabs.TabButtons.Count; index++)
            {
                var tabButton = tabs.TabButtons[index];
                // Keyed by tab button index; each tab lists product badges for every item in its
                // contents, locked ones included.
                result.Add(index, tabContents[tabButton.Tab].Select(x => new NotificationBadgeId(x.Id, BadgeType.Product)).ToList());
            }

            return result;
        }
    }
}

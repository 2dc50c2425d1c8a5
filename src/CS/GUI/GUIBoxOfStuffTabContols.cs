/*
 * Drives the tab bar of the shop window in one of two modes: Store tabs that list price data, or
 * Plates tabs that open checkout pages. Tabs change by click through React, or in Update by d-pad
 * and, under gamepad control, shoulder buttons, wrapping at both ends. ShowStoreTabByNumber builds
 * a tab's list, filters it by the first-play tutorial whitelist or by unlocks and then by DLC
 * ownership, hands it to the window, lights that tab's highlight and records CurrentTab. The
 * number of highlight objects sets the tab count.
 */
namespace CS.GUI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using BC.GamingPlatforms;
    using Configuration;
    using Rewired;
    using UnityEngine;
    using UnityEngine.UI;

    public class GUIBoxOfStuffTabContols : MonoBehaviour
    {
        public enum TabsType
        {
            Store,
            Plates
        }

        /// <summary>
        /// Decides whether switching and React call the store display or the plate display.
        /// </summary>
        public TabsType Mode = TabsType.Store;
        [SerializeField]
        private List<GameObject> tabHighlights = new List<GameObject>();
        public GUIBoxOfStuff window;

        [HideInInspector]
        public int tabCount => tabHighlights.Count;

        // Tab user might have selected previously (for Products tab switching with L1/R1)
        private int _currentTab = 0;
        public int CurrentTab
        {
            get => _currentTab;
            private set
            {
                _currentTab = value;
            }
        }
        public Button leftButton;
        public Button rightButton;
        public Sprite buttonActiveSprite;
        public Sprite buttonInactiveSprite;

        private void Update()
        {
            // Without this ability no tab input is read at all.
            if (!global::Player.Me.HasAbilityForSchool(PlayerActionAbility.ShopPadSwitchTabs)) return;
            bool boxOpenWithGamepad = Game.Input.JoystickControl;
            bool dpadButtonRight = Game.Input.MoveHorizontal.GetButtonDown(AxisRange.Positive);
            bool dpadButtonLeft = Game.Input.MoveHorizontal.GetButtonDown(AxisRange.Negative);
            bool lShoulderPressed = Game.Input.LeftShoulderButton.GetButtonDown();
            bool rShoulderPressed = Game.Input.RightShoulderButton.GetButtonDown();

            // The d-pad works in any control mode, the shoulders only under gamepad control; right
            // wins if both directions arrive in the same frame.
            if (dpadButtonRight || (boxOpenWithGamepad && rShoulderPressed))
            {
                SwitchRight();
            }
            else if (dpadButtonLeft || (boxOpenWithGamepad && lShoulderPressed))
            {
                SwitchLeft();
            }
        }

        public void SetCurrentTab(int tabIndex)
        {
            // Records the tab without showing or highlighting it.
            CurrentTab = tabIndex;
        }

        public void SwitchRight()
        {
            if (this.Mode == TabsType.Store)
            {
                // Wraps forward, e.g. with 5 tabs the step from 4 goes to 0.
                ShowStoreTabByNumber((this.CurrentTab + 1) % tabCount);
            }
            else
            {
                ShowPlateStyleByNumber((this.CurrentTab + 1) % tabCount);
            }

            StartCoroutine(HighlightPressedButton(rightButton));
        }

        public void SwitchLeft()
        {
            if (this.Mode == TabsType.Store)
            {
                // Wraps backward from the first tab to the last.
                ShowStoreTabByNumber(this.CurrentTab == 0 ? tabCount - 1 : this.CurrentTab - 1);
            }
            else
            {
                ShowPlateStyleByNumber(this.CurrentTab == 0 ? tabCount - 1 : this.CurrentTab - 1);
            }

            StartCoroutine(HighlightPressedButton(leftButton));
        }

        private IEnumerator HighlightPressedButton(Button b)
        {
            if (b && b.image)
            {
                b.image.sprite = buttonActiveSprite;
                // A realtime wait, so the flash still ends while Time.timeScale is 0.
                yield return new WaitForSecondsRealtime(0.2f);
                b.image.sprite = buttonInactiveSprite;
            }
        }

        public void React(int id)
        {
            if (this.Mode == TabsType.Store)
            {
                ShowStoreTabByNumber(id);
            }
            else
            {
                ShowPlateStyleByNumber(id);
            }
        }

        public void ShowStoreTabByNumber(int id)
        {
            // Row selection is saved before the list is replaced and restored for the new tab at
            // the end.
            window.SaveCurrentRowSelectionForStoreTab();
            List<PricesConfigurationData.PriceData> list = null;
            string kitchenLevel = GameManager.Me.KitchenID;
            // The empty-tutorial placeholder is hidden by default; only the liquids case can show
            // it again.
            window.tutorialEmptyObject.SetActive(false);
            // Any id outside 0 to 4, or tab 4 during the tutorial, leaves list null, and ShowList
            // then receives null.
            switch (id)
            {
                case 0:
                    // products
                    list = GetProductsAvailableInShop(PricesConfigurationData.ShopTab.Products);
                    break;

                case 1:
                    // spices
                    list = GetProductsAvailableInShop(PricesConfigurationData.ShopTab.Spices);
                    break;

                case 2:
                    // liquids
                    list = GetProductsAvailableInShop(PricesConfigurationData.ShopTab.Liquids);
                    window.tutorialEmptyObject.SetActive(FirstPlayTutorial.BlockShop && list.Count == 0);
                    break;

                case 3:
                    // sets
                    list = Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(kitchenLevel, PricesConfigurationData.ShopTab.Utensils,
                        PricesConfigurationData.ShopTab.Containers, PricesConfigurationData.ShopTab.Tools);

                    if (FirstPlayTutorial.BlockShop)
                    {
                        // && binds tighter than ||, so this keeps whitelisted containers or
                        // whitelisted tools.
                        list = list.Where(priceData => priceData.AssetBundleType == AssetBundleType.CONTAINERS &&
                                                        window.containersToShowInTutorial.Contains(priceData.Id) ||
                                                        (priceData.AssetBundleType == AssetBundleType.TOOLS &&
                                                         window.toolsToShowInTutorial.Contains(priceData.Id)))
                            .ToList();
                    }
                    break;

                case 4:
                    if (!FirstPlayTutorial.BlockShop)
                    {
                        list = Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(PricesConfigurationData.ShopTab.Misc, kitchenLevel);
                        // Misc entries that are products must be unlocked; other asset types pass.
                        Func<PricesConfigurationData.PriceData, bool> predicate = (PricesConfigurationData.PriceData element) =>
                            element.AssetBundleType != AssetBundleType.PRODUCTS || ProductsManager.Me.IsProductUnlocked(element.Id);
                        list = list.Where(predicate).ToList();
                    }
                    break;
            }

            list?.RemoveAll(d =>
            {
                // Entries with no required DLC are kept. Others are dropped if the purchase query
                // fails or reports the DLC unowned.
                if (string.IsNullOrEmpty(d.RequiredDlc))
                {
                    return false;
                }

                var dlcIsPurchased = GamingPlatformManager.InAppPurchases.IsDlcPurchased(d.RequiredDlc, out var isDlcPurchased);
                return !dlcIsPurchased || !isDlcPurchased;
            });

            window.ShowList(list);
            SetHighlight(id);
            CurrentTab = id;

            window.FocusOnPreviouslySelectedRowInStoreTab();
        }

        /// <summary>
        /// Fetches each requested shop tab for the current kitchen, keeps tutorial-whitelisted or
        /// unlocked entries, and concatenates them in the order given.
        /// </summary>
        private List<PricesConfigurationData.PriceData> GetProductsAvailableInShop(
            params PricesConfigurationData.ShopTab[] enumTypes
        )
        {
            string kitchenLevel = GameManager.Me.KitchenID;
            List<PricesConfigurationData.PriceData> result = new List<PricesConfigurationData.PriceData>();

            foreach (PricesConfigurationData.ShopTab enumType in enumTypes)
            {
                List<PricesConfigurationData.PriceData> productsList = Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(enumType, kitchenLevel);

                if (FirstPlayTutorial.BlockShop)
                {
                    // Also requires the entry's own tab to match the one requested.
                    productsList = productsList.Where(data =>
                        data.ShopTab == enumType && window.productsToShowInTutorial.Contains(data.Id))
                        .ToList();
                }
                else
                {
                    productsList = productsList.Where(priceData => ProductsManager.Me.IsProductUnlocked(priceData.Id)).ToList();
                }

                result.AddRange(productsList);
            }

            return result;
        }

        public void ShowPlateStyleByNumber(int id)
        {
            // Checkout pages are offset by two, so plate tab 0 opens page 2.
            window.ShowCheckout(id + 2);
            CurrentTab = id;
            SetHighlight(id);
        }

        public void HighlightPlateStyleById(int id)
        {
            // 0 and 1 are first two tabs in store
            int numberFirstTab = 2;
            // Inverse of that offset: id 3 highlights tab 1.
            int index = id - numberFirstTab;
            SetHighlight(index);
        }

        private void SetHighlight(int index)
        {
            // At most one highlight stays on; an index out of range turns all of them off.
            for (int i = 0; i < tabHighlights.Count; i++)
            {
                tabHighlights[i].SetActive(i == index);
            }
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}

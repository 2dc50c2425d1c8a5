/*
 * Fills a hover panel for a loose-products dispenser: its name and icon by dispenser type, the
 * product it holds with a price per 100 units, and two switchable tabs of hashtags. Initialize
 * builds the tab list once and subscribes Show to the baking service's dispenser-changed event,
 * and OnDestroy removes that subscription. Show(LooseProductsDispenser) stores the dispenser,
 * looks up its product data and redraws the current tab. Update cycles tabs when no generic window
 * is open, drives the scrollbar and hides the panel once the dispenser is null.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


using CS.GUI;

namespace Baking.GUI.Hovers
{
    public class LooseProductsDispenserHover : GUIObjectHover
    {
        [SerializeField]
        private string looseProductsDispenserLocID = "DLC_CC_tool_LseDspr";

        [SerializeField]
        private string dustingDispenserLocID = "DLC_CC_tool_TopDstDspr";
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI dispenserName;

        [SerializeField]
        private Image dispenserIcon;
        [SerializeField]
        private Sprite normalDispenserSprite;
        [SerializeField]
        private Sprite decorationDispenserSprite;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField]
        private Image productIcon;

        [SerializeField]
        private ProductHoverTagsView tagView;
        [SerializeField]
        private ProductHoverBinaryTagsView binaryTagView;

        [SerializeField]
        private Scrollbar scrollbar;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI tabTitle;
        [SerializeField]
        private string tagsLocID;
        [SerializeField]
        private string binaryTagsLocID;

        [SerializeField]
        private List<Image> tabIcons;
        [SerializeField]
        private Sprite activeTabIcon;
        [SerializeField]
        private Sprite inactiveTabIcon;

        [SerializeField]
        private GameObject headerShadow;
        [SerializeField]
        private GameObject productInfoContent;

        [SerializeField]
        private PricePanel pricePanel;

        private List<ProductHoverTab> allTabs;
        public bool Initialized { get; private set; }
        public int CurrentTabIndex { get; private set; }
        public IReadOnlyList<ProductHoverTab> Tabs => allTabs;
        public ProductHoverTab CurrentTab => Tabs[CurrentTabIndex];

        public LooseProductsDispenser HoveredDispenser { get; private set; }
        /// <summary>
        /// This is null when the dispenser's product ID has no dispenser data, and the tag tabs
        /// then keep their previous content.
        /// </summary>
        public LooseProductDispenserData ProductInDispenser { get; private set; }

        public void Initialize()
        {
            if (Initialized) { return; }

            InitView();
            Initialized = true;

            // The subscription happens only once, because later calls return early above.
            if (Game.Services.TryGetService(out BakingService bakingService))
            {
                // Each change event calls Show with the dispenser it carries, which replaces
                // HoveredDispenser.
                bakingService.DispensersEvents.LooseProductDispenserChanged += Show;
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes from the same event so Show is no longer invoked on a destroyed panel.
            if (Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.DispensersEvents.LooseProductDispenserChanged -= Show;
            }
        }

        public void Show(LooseProductsDispenser looseProductsDispenser)
        {
            HoveredDispenser = looseProductsDispenser;
            if (HoveredDispenser == null) { return; }

            // Show() already draws the tab, but ProductInDispenser still holds the previous
            // dispenser's product at that point. The ShowCurrentTab call at the end redraws the
            // tab with the product looked up below.
            Show();
            // Any type other than these two leaves the name label with its previous text.
            switch (looseProductsDispenser.DispenserType)
            {
                case LooseProductsDispenserType.DecorationSide:
                    dispenserName.text = dustingDispenserLocID;
                    break;
                case LooseProductsDispenserType.PantrySide:
                    dispenserName.text = looseProductsDispenserLocID;
                    break;
            }
            
            ProductInDispenser = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(looseProductsDispenser.LooseProductID);

            if(ProductInDispenser != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);

                productName.text = ProductInDispenser.LocID;
                productIcon.sprite = ProductInDispenser.IconSprite;
                productIcon.enabled = productIcon.sprite != null;

                // The price panel is hidden in sandbox games.
                pricePanel.SetActive(!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox));

                float galoreQuantity = ProductsManager.Me.GetProductGroup(ProductInDispenser.ID).stats.quantity;
                float displayedQuantity = 100f;
                // The price is scaled from the product group's quantity to 100 units: a price of 5
                // for a quantity of 500 gives 5 * 100 / 500 = 1.
                float price = Game.Configurations.Common.Prices.GetPrice(ProductInDispenser.ID, AssetBundleType.PRODUCTS) * displayedQuantity / galoreQuantity;
                pricePanel.SetData(displayedQuantity, price);
            }
            else
            {
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);

                pricePanel.SetActive(false);
            }

            // HasFlag treats the type as a flag set, so any type that includes the DecorationSide
            // bits gets the decoration sprite.
            dispenserIcon.sprite = HoveredDispenser.DispenserType.HasFlag(LooseProductsDispenserType.DecorationSide)? decorationDispenserSprite : normalDispenserSprite;
            ShowCurrentTab();
        }

        protected override void Update()
        {
            base.Update();

            if (!GUIGenericWindow.AnyWindowActive)
            {
                // The old tab is hidden before the index advances and the new tab is drawn.
                HandleHoverContentInput(() =>
                {
                    CurrentTab.Hide();
                    NextTab();
                    ShowCurrentTab();
                });
            }

            if (scrollbar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10, false);
            }

            if (HoveredDispenser == null)
            {
                Hide();
            }
        }

        private void InitView()
        {
            allTabs = new List<ProductHoverTab>
            {
                tagView,
                binaryTagView
            };
        }

        private void Show()
        {
            Initialize();

            gameObject.SetActive(true);

            ShowCurrentTab();
        }

        private void ShowTags()
        {
            if (ProductInDispenser != null)
            {
                // Configured intensities are shown as they are, ordered highest first, with no
                // rescaling.
                List<BakingHashtag> bakingHashtags = Game.Configurations.Baking.Products
                    .FindProductHashtags(ProductInDispenser.ID)
                    .OrderByDescending(x => x.HashtagIntensity)
                    .ToList();
                tagView.Show(bakingHashtags);
            }
        }

        private void ShowBinaryTags()
        {
            if (ProductInDispenser != null)
            {
                // The single product's ID is wrapped in a list for the lookup.
                List<string> binaryHashtags = 
                    Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(new List<int>{ProductInDispenser.ID});
                binaryTagView.Show(binaryHashtags);
            }
        }

        private void ShowCurrentTab()
        {
            // An index other than 0 or 1 draws no tab, but the icons are still refreshed.
            switch (CurrentTabIndex)
            {
                case 0:
                    ShowTags();
                    tabTitle.text = tagsLocID;
                    break;
                case 1:
                    ShowBinaryTags();
                    tabTitle.text = binaryTagsLocID;
                    break;
            }

            RefreshTabIcons();
        }

        private void RefreshTabIcons()
        {
            // The loop is bounded by both lists, so extra icons are left as they are.
            for (int tabIndex = 0; tabIndex < tabIcons.Count && tabIndex < allTabs.Count; tabIndex++)
            {
                tabIcons[tabIndex].sprite = tabIndex == CurrentTabIndex ? activeTabIcon : inactiveTabIcon;
            }
        }

        private void NextTab()
        {
            // The index wraps around: with two tabs, index 1 becomes 0.
            CurrentTabIndex = (CurrentTabIndex + 1) % allTabs.Count;
        }
    }
}

/*
 * Drives the hover panel for a product, a product part (alone or with others) or a spawner spot's
 * count. Each Show overload records what is hovered and sets the header, thermal and count
 * widgets. It then calls the shared Show, which builds the three tabs (tags, binary tags, tastes)
 * on first use and displays the current one. Each frame, Update shows input hints, lets hover
 * input move to the next tab, drives the scrollbar, and hides the panel once nothing is hovered.
 * Hiding is refused while a pipette context strategy is active.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using CS.GUI;
using LanleTix;
using System.Collections.Generic;
using System.Linq;
using Baking.ProductSpawner;

namespace Baking.GUI.Hovers
{
    public class ProductHover : GUIObjectHover
    {
        [SerializeField] private ProductHoverHeader header;
        [SerializeField] private GUIHoverProductThermalState thermal;
        [SerializeField] private TextMeshProUGUI productSpawnerCountLabel;
        [SerializeField] private GameObject productSpawnerCountPanel;
        [SerializeField] private UnityEngine.UI.Scrollbar scrollbar;
        [SerializeField] private Image greenBar;
        [SerializeField] private Image redBar;

        [SerializeField] private ProductHoverTagsView tagView;
        [SerializeField] private ProductHoverBinaryTagsView binaryTagView;
        [SerializeField] private ProductHoverTasteView tasteView;
        [SerializeField] private AutoLocalizedTextMeshProUGUI tabTitle;
        [SerializeField] private string tagsLocID;
        [SerializeField] private string binaryTagsLocID;
        [SerializeField] private string tasteLocID;
        [SerializeField] private List<Image> tabIcons;
        [SerializeField] private Sprite activeTabIcon;
        [SerializeField] private Sprite inactiveTabIcon;

        [SerializeField] private GameObject hoverShadow;
        [SerializeField] private GameObject hoverContent;

        public bool Initialized { get; private set; }
        public int CurrentTabIndex { get; private set; }
        private List<ProductHoverTab> allTabs;
        public IReadOnlyList<ProductHoverTab> Tabs => allTabs;
        /// <summary>
        /// Only valid after Initialize has filled allTabs, since it indexes that list.
        /// </summary>
        public ProductHoverTab CurrentTab => Tabs[CurrentTabIndex];
        public ProductPart HoveredPart { get; private set; }
        public Product HoveredProduct { get; private set; }
        public List<ProductPart> OtherParts { get; private set; }

        public override bool ShouldForceVisible
        {
            get
            {
                //hover window should be always opened for the PipetteContextStrategy
                if (ContextStrategyController.Me.CurrentContextRelation != null)
                {
                    // True when the current context relation lists an update strategy whose Name
                    // equals the PipetteContextStrategy type name; Hide then returns early and the
                    // panel stays up.
                    if (ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies
                        .Where(x => x.Name.Equals(nameof(PipetteContextStrategy))).FirstOrDefault() != null) return true;
                }
                return false;
            }
        }

        public void Initialize()
        {
            // The tab list is built only on the first call; later calls return at once.
            if (Initialized) return;
            InitView();
            Initialized = true;
        }

        /// <summary>
        /// Shared tail of the item Show overloads; Initialize must run before ShowCurrentTab
        /// because CurrentTab indexes allTabs.
        /// </summary>
        protected void Show()
        {
            Initialize();
            gameObject.SetActive(true);
            ShowCurrentTab();

            // The third tab icon (tastes) is shown only for product parts, matching ShowCurrentTab
            // skipping that tab for whole products.
            tabIcons[2].gameObject.SetActive(HoveredProduct == null);
        }

        protected void ShowCurrentTab()
        {
            // Index 0 is tags, 1 is binary tags and 2 is tastes, the same order InitView gives
            // allTabs.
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
                case 2:
                    // Whole products have no taste tab, so it moves on: NextTab hides the taste
                    // view and wraps to index 0, and the nested ShowCurrentTab refreshes the icons
                    // itself, hence the return.
                    if (HoveredProduct != null)
                    {
                        NextTab();
                        return;
                    }
                    ShowTastes();
                    tabTitle.text = tasteLocID;
                    break;
            }
            RefreshTabIcons();
        }

        protected void RefreshTabIcons()
        {
            // Bounded by both lists, so extra icons or extra tabs are left alone.
            for (int i = 0; i < tabIcons.Count && i < allTabs.Count; i++)
            {
                tabIcons[i].sprite = (i == CurrentTabIndex) ? activeTabIcon : inactiveTabIcon;
            }
        }

        protected void NextTab()
        {
            CurrentTab.Hide();
            // Wraps around: with three tabs, index 2 becomes (2 + 1) % 3 = 0.
            CurrentTabIndex = (CurrentTabIndex + 1) % allTabs.Count;
            ShowCurrentTab();
        }

        public void Show(ProductSpawnerSpot productSpawnerSpot)
        {
            if (productSpawnerSpot == null)
            {
                return;
            }

            // The count panel is shown only when the spot holds at least one product; the label
            // text is written either way.
            productSpawnerCountPanel.gameObject.SetActive(productSpawnerSpot.ProductCount > 0);
            productSpawnerCountLabel.text = productSpawnerSpot.ProductCount.ToString();
        }

        public void Show(Product product)
        {
            // Clearing HoveredPart makes the tag views take their product branch.
            HoveredPart = null;
            HoveredProduct = product;

            thermal.gameObject.SetActive(false);

            productSpawnerCountPanel.gameObject.SetActive(false);
            // Plates show their spawner's count; every other product keeps the count panel hidden.
            if (product is ProductPlate)
            {
                Show((product as ProductPlate).ParentSpawner);
            }

            bool isDyeFluidProduct = product is DyeFluidProduct;
            // Dye fluid products show only the shadow object, with the content object hidden.
            hoverShadow.SetActive(isDyeFluidProduct);
            hoverContent.SetActive(!isDyeFluidProduct);

            header.SetTrackedProduct(product);

            // For an infinite fluid hovered while a pipette is held, the pipette's hover is added
            // alongside this one.
            if (HoveredProduct is InfiniteFluidProduct)
            {
                if (Player.Me.ActiveMovable is Pipette pipette)
                {
                    GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, transform);
                }
            }

            Show();
        }

        public void Show(ProductPart pp)
        {
            // A single part with no others, so the header reads heat from the part alone.
            Show(pp, null);
        }

        public void Show(ProductPart pp, List<ProductPart> others)
        {
            HoveredPart = pp;
            HoveredProduct = null;
            // OtherParts is passed on so the header quantity, thermal state and tastes cover the
            // whole group, not just pp.
            OtherParts = others;

            thermal.gameObject.SetActive(true);
            thermal.SetTrackedProductPart(pp, others);

            productSpawnerCountPanel.gameObject.SetActive(false);

            header.SetTrackedProductPart(pp, others);

            if (Player.Me.ActiveMovable is Pipette pipette)
            {
                GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, transform);
            }

            Show();
        }

        public override void Hide()
        {
            if (ShouldForceVisible) return;

            // Tracking is cleared only when the panel was shown, so repeated Hide calls do
            // nothing.
            if (IsShown)
            {
                base.Hide();

                header.SetTrackedProductPart(null);
                thermal.SetTrackedProductPart(null, null);
            }
        }

        private void ShowTags()
        {
            // A whole product takes precedence; otherwise the hovered part is shown.
            if (HoveredProduct != null)
            {
                tagView.Show(HoveredProduct);
                return;
            }
            tagView.Show(HoveredPart);
        }

        private void ShowBinaryTags()
        {
            if (HoveredProduct != null)
            {
                binaryTagView.Show(HoveredProduct);
                return;
            }
            binaryTagView.Show(HoveredPart);
        }

        private void ShowTastes()
        {
            // Only parts carry taste stats; with no part the taste view is not updated.
            if (HoveredPart != null)
            {
                tasteView.Show(HoveredPart, OtherParts);
            }
        }

        private void InitView()
        {
            // This order fixes the tab indexes used by ShowCurrentTab and by the tab icons.
            allTabs = new List<ProductHoverTab>() { tagView, binaryTagView, tasteView };
        }

        protected override void Update()
        {
            base.Update();

            TryDisplayHint();

            // NextTab is handed to the base input handler so hover input can cycle the tabs.
            HandleHoverContentInput(NextTab);

            if (scrollbar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar);
            }

            // Nothing is tracked any more, so the panel closes unless ShouldForceVisible keeps it.
            if (HoveredProduct == null && HoveredPart == null)
            {
                Hide();
            }
        }

        protected virtual void TryDisplayHint()
        {
            // The fill hint takes precedence, and returning keeps the pickup hint from also being
            // requested in the same frame.
            if (Player.Me.ActiveMovable is FillingDecorationTool && Game.KitchenServices.KitchenInput.CurrentHovered is InfiniteFluidProductWithFill)
            {
                Game.Input.LeftClick.ShowUIHint("DLC_CC_fillgun_fill");
                return;
            }

            // The pickup hint appears only when a product is hovered and nothing is held.
            if (Game.KitchenServices.KitchenInput.CurrentHovered is Product && Player.Me.ActiveMovable.IsNull())
            {
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            }
        }
    }
}

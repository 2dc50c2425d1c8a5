/*
 * Shows a hover panel for a cake covering dispenser. The panel holds the covering it contains, the
 * covering's icon (tinted for customizable coverings), a price panel outside sandbox mode, and two
 * tabs with the covering's hashtags and binary hashtags. Initialize builds the tab list once and
 * subscribes Show to the baking service's dispenser-changed event, and OnDestroy removes that
 * handler again. Show records the dispenser, activates the panel, resolves the covering definition
 * and re-renders the current tab. Update cycles tabs on hover-content input when no generic window
 * is open, drives the scrollbar, and hides the panel once the dispenser is null.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Hovers
{
    /// <inheritdoc cref="GUIObjectHover" />
    /// <summary>
    /// Represents a Hover panel for <see cref="CakeCoveringDispenser"/> object.
    /// </summary>
    public class CakeCoveringDispenserHover : GUIObjectHover
    {
        #region Settings

        /// <summary>
        /// Localization key shown as the dispenser name when the dispenser holds no recognised
        /// covering.
        /// </summary>
        [SerializeField] private string frostingDispenserLocID = "DLC_CC_tool_FrstDspr";

        #endregion

        #region Fields

        [SerializeField] private AutoLocalizedTextMeshProUGUI dispenserName = default;
        [SerializeField] private Image dispenserIcon = default;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName = default;
        [SerializeField] private Image productIcon = default;
        [SerializeField] private Image customProductIcon = default;

        [SerializeField] private ProductHoverTagsView tagView = default;
        [SerializeField] private ProductHoverBinaryTagsView binaryTagView = default;
        [SerializeField] private Scrollbar scrollbar = default;
        [SerializeField] private AutoLocalizedTextMeshProUGUI tabTitle = default;

        /// <summary>
        /// Keys written into the tab title: tagsLocID for tab index 0 and binaryTagsLocID for tab
        /// index 1.
        /// </summary>
        [SerializeField] private string tagsLocID = default;
        [SerializeField] private string binaryTagsLocID = default;

        /// <summary>
        /// One icon per tab; RefreshTabIcons only touches the first entries, up to the smaller of
        /// the icon count and the tab count.
        /// </summary>
        [SerializeField] private List<Image> tabIcons = default;
        /// <summary>
        /// Tab Icon displayed on current "active" tab
        /// </summary>
        [SerializeField] private Sprite activeTabIcon = default;
        /// <summary>
        /// Tab Icon displayed on "inactive" tabs
        /// </summary>
        [SerializeField] private Sprite inactiveTabIcon = default;
        [SerializeField] private GameObject headerShadow = default;
        [SerializeField] private GameObject productInfoContent = default;

        [SerializeField] private PricePanel pricePanel = default;

        /// <summary>
        /// Built by InitView as [tagView, binaryTagView], so the list order fixes which index means
        /// which view; Tabs, CurrentTab and NextTab all need it built first.
        /// </summary>
        private List<ProductHoverTab> allTabs = null;

        #endregion

        #region Properties

        /// Returns true if already initialized (see <see cref="Initialize"/>)
        public bool Initialized { get; private set; } = false;

        /// <summary>
        /// Cached reference to current tab of scrollpanel data.
        /// </summary>
        public int CurrentTabIndex { get; private set; } = 0;

        /// <summary>
        /// All of scroll panel's data content.
        /// </summary>
        public IReadOnlyList<ProductHoverTab> Tabs => this.allTabs;

        /// <summary>
        /// Currently displayed data.
        /// </summary>
        public ProductHoverTab CurrentTab => this.Tabs[this.CurrentTabIndex];

        /// <summary>
        /// Currently hovered dispenser, tied to this <see cref="CakeCoveringDispenserHover"/> hover.
        /// </summary>
        public CakeCoveringDispenser HoveredDispenser { get; private set; }
        /// <summary>
        /// Covering definition resolved from the dispenser's current covering on each Show. A null
        /// value selects the empty-dispenser layout and makes the tag tabs skip refreshing their
        /// content.
        /// </summary>
        public CakeCoveringDefinition ProductInDispenser { get; private set; }
        #endregion

        #region Initialization

        public void Initialize()
        {
            // The guard keeps the event subscription below from being added more than once, so
            // Show is not invoked repeatedly for a single dispenser change.
            if (this.Initialized)
                return;

            InitView();

            this.Initialized = true;

            // The subscription only happens if the baking service is registered at this point;
            // otherwise the hover changes only through direct Show calls.
            if(Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.DispensersEvents.CakeCoveringDispenserChanged += Show;
            }
        }
        private void OnDestroy()
        {
            // Removes the handler added in Initialize, so the destroyed hover stops receiving
            // dispenser changes.
            if(Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.DispensersEvents.CakeCoveringDispenserChanged -= Show;
            }
        }
        #endregion

        #region General Methods

        public void Show(CakeCoveringDispenser cakeCoverDispenser)
        {
            this.HoveredDispenser = cakeCoverDispenser;

            // A null dispenser is stored before returning, so the next Update sees it and hides
            // the panel.
            if (this.HoveredDispenser == null)
                return;
       
            // Activates and initializes the panel. Its tab render still uses the previous
            // ProductInDispenser; the ShowCurrentTab call at the end redraws the tab with the
            // covering resolved below.
            Show();

            ProductInDispenser = Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(cakeCoverDispenser.CurrentCoveringDefinition?.ConfigurationID);
            
            if(ProductInDispenser != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);
                productName.text = ProductInDispenser.LocID;
                // Customizable coverings use a separate icon, tinted with the dispenser's current
                // covering colour. The other icon is switched off so only one of the two is
                // visible.
                if (ProductInDispenser.IsCustomizable)
                {
                    customProductIcon.gameObject.SetActive(true);
                    productIcon.gameObject.SetActive(false);
                    customProductIcon.sprite = ProductInDispenser.IconSprite;
                    customProductIcon.color = cakeCoverDispenser.CurrentCoveringDefinition.CakeCoveringColor;
                }
                else
                {
                    customProductIcon.gameObject.SetActive(false);
                    productIcon.gameObject.SetActive(true);
                    productIcon.sprite = ProductInDispenser.IconSprite;      
                    // A UI Image with no sprite draws as a plain rectangle, so the icon is
                    // disabled instead when no sprite is set.
                    productIcon.enabled = productIcon.sprite != null;
                }
                // The price stays hidden in any state carrying the Sandbox flag. SetData below can
                // still override this for the exact Baking or BakingSandbox states.
                pricePanel.SetActive(!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox));
                // Passing mass 0 hides the mass labels, leaving only the price, rounded to a whole
                // number (for example, 12.6 reads as "13").
                pricePanel.SetData(0, Game.Configurations.Common.Prices.GetPrice(ProductInDispenser.ID, AssetBundleType.PRODUCTS));
            }
            else
            {
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);
                dispenserName.text = this.frostingDispenserLocID;
                pricePanel.SetActive(false);
            }
            ShowCurrentTab();
        }

        protected override void Update()
        {
            base.Update();

            // Tab switching is ignored while a generic window is open. Otherwise the hover-content
            // input hides the current tab, advances the index and renders the new tab.
            if (!GUIGenericWindow.AnyWindowActive)
            {
                HandleHoverContentInput(() =>
                {
                    this.CurrentTab.Hide();

                    NextTab();

                    ShowCurrentTab();
                });
            }

            if (scrollbar.isActiveAndEnabled)
            {
                // Scroll input is forwarded to the scrollbar only while it is active and enabled.
                FakeCanvasPointer.ControlVerticalScroll(this.scrollbar, 10, false, true);
            }

            // A dispenser cleared by Show(null) makes the hover hide itself on the next frame.
            if (this.HoveredDispenser == null)
                Hide();
        }

        /// <summary>
        /// Init hover view
        /// </summary>
        private void InitView()
        {
            this.allTabs = new List<ProductHoverTab>
            {
                this.tagView,
                this.binaryTagView
            };
        }

        /// <summary>
        /// Force show
        /// </summary>
        private void Show()
        {
            // Initialize runs first so that allTabs exists before ShowCurrentTab indexes it
            // through RefreshTabIcons.
            Initialize();
            this.gameObject.SetActive(true);

            ShowCurrentTab();
        }

        /// <summary>
        /// Show try containing product hashtags,
        /// </summary>
        private void ShowTags()
        {
            if (ProductInDispenser != null)
            {
                this.tagView.Show(ProductInDispenser.Hashtags);
            }
        }
        /// <summary>
        /// Show binary tags containing hashtags that have binary hashtags definitions associated with them
        /// </summary>
        private void ShowBinaryTags()
        {
            
            if (ProductInDispenser != null)
            {
                // The lookup takes a list of names, so the single covering's NameID is wrapped in
                // a one-element list.
                List<string> categories = Game.Configurations.Baking.HashtagsConfiguration.GetBinaryhashtagsFromCovering(new List<string>() { ProductInDispenser.NameID});
                binaryTagView.Show(categories);
            }
        }
        /// <summary>
        /// Update the current tab index and highlight the tab icon based on the current tab
        /// </summary>
        private void ShowCurrentTab()
        {
            // Only indices 0 and 1 render content, matching the two entries InitView adds; the tab
            // icons are refreshed either way.
            switch (this.CurrentTabIndex)
            {
                case 0:
                    ShowTags();
                    this.tabTitle.text = this.tagsLocID;
                    break;

                case 1:
                    ShowBinaryTags();
                    this.tabTitle.text = this.binaryTagsLocID;
                    break;
            }

            RefreshTabIcons();
        }
        private void RefreshTabIcons()
        {
            // Example: with CurrentTabIndex 1 and two icons, icon 0 gets the inactive sprite and
            // icon 1 gets the active one.
            for(int i = 0; i < this.tabIcons.Count && i < this.allTabs.Count; i++)
                this.tabIcons[i].sprite = (i == this.CurrentTabIndex) ? this.activeTabIcon : this.inactiveTabIcon;
        }

        private void NextTab()
        {
            // The index wraps around the tab count: with two tabs, index 1 becomes (1 + 1) % 2 =
            // 0.
            this.CurrentTabIndex = (this.CurrentTabIndex + 1) % this.allTabs.Count;
        }

        #endregion
    }

    /// <summary>
    /// A serializable group of price labels embedded in the hover's inspector data rather than a
    /// component of its own.
    /// </summary>
    [Serializable]
    public class PricePanel
    {
        #region Fields
        [SerializeField] private RectTransform panelRoot = default;
        [SerializeField] private TextMeshProUGUI massValueLabel = default;
        [SerializeField] private TextMeshProUGUI massSuffixLabel = default;
        [SerializeField] private TextMeshProUGUI priceLabel = default;
        #endregion

        #region Members
        /// <summary>
        /// The mass labels show only for a positive mass, and both values are formatted with no
        /// decimals. The panel root is shown in the Baking state and hidden in BakingSandbox; in
        /// any other state its visibility is left unchanged.
        /// </summary>
        public void SetData(float mass, float price)
        {
            massValueLabel.gameObject.SetActive(mass > 0);
            massSuffixLabel.gameObject.SetActive(mass > 0);
            massValueLabel.text = mass.ToString("F0");
            priceLabel.text = price.ToString("F0");
            if(LanleTix.Singleton<GameManager>.Me.GameState == GameState.Baking)
            {
                SetActive(true);
            }
            else if(LanleTix.Singleton<GameManager>.Me.GameState == GameState.BakingSandbox)
            {
                SetActive(false);
            }
        }
        public void SetActive(bool active)
        {
            panelRoot.gameObject.SetActive(active);
        }
        #endregion
    }
}

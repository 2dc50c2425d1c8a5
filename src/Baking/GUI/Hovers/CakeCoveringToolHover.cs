/*
 * Shows a hover panel for movable decorating tools. The panel holds the tool's name and icon, the
 * product the tool carries with an optional quantity, and two tabs listing that product's hashtags
 * and binary hashtags. Each typed Show overload stores the tool, returns on null, and calls the
 * protected Show to initialize and activate the panel. It then resolves three product sources (a
 * covering definition, a loose product and a product group) and resets those the tool type cannot
 * supply. ShowTags and ShowBinaryTags read these sources in a fixed priority: covering, then
 * group, then loose product. Update cycles tabs on input, drives the scrollbar and hides the panel
 * when no tool is set.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Hovers
{
    /// <summary>
    /// Base class for all <see cref="MovableTool"/> hover,
    /// </summary>
    public class CakeCoveringToolHover : GUIObjectHover
    {
        [SerializeField] protected AutoLocalizedTextMeshProUGUI toolName = default;
        [SerializeField] protected Image toolIcon = default;
        [SerializeField] protected AutoLocalizedTextMeshProUGUI productName = default;
        [SerializeField] protected Image productIcon = default;
        /// <summary>
        /// Hidden by every Show call. Only the measuring cup and filling tool overloads turn it
        /// back on, and only when a product group is found.
        /// </summary>
        [SerializeField] protected TextMeshProUGUI productQuantity = default;

        [SerializeField] protected ProductHoverTagsView tagView = default;
        [SerializeField] protected ProductHoverBinaryTagsView binaryTagView = default;
        [SerializeField] private Scrollbar scrollbar = default;
        [SerializeField] private AutoLocalizedTextMeshProUGUI tabTitle = default;

        [SerializeField] private string tagsLocID = default;
        [SerializeField] private string binaryTagsLocID = default;

        /// <summary>
        /// One icon per tab; RefreshTabIcons updates only the entries that have a matching tab.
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

        /// <summary>
        /// Built once by InitView with tagView at index 0 and binaryTagView at index 1; Tabs,
        /// CurrentTab and NextTab all depend on it.
        /// </summary>
        private List<ProductHoverTab> allTabs = null;


        [SerializeField] protected GameObject headerShadow = default;
        [SerializeField] protected GameObject productInfoContent = default;
        #region Properties

        /// <summary>
        /// Returns true if already initialized (see <see cref="Initialize"/>)
        /// </summary>
        public bool Initialized { get; protected set; } = false;
        /// <summary>
        /// Cached reference to current tab of scrollpanel data.
        /// </summary>
        public int CurrentTabIndex { get; protected set; } = 0;
        /// <summary>
        /// All of scroll panel's data content.
        /// </summary>
        public IReadOnlyList<ProductHoverTab> Tabs => this.allTabs;
        /// <summary>
        /// Currently displayed data.
        /// </summary>
        public ProductHoverTab CurrentTab => this.Tabs[this.CurrentTabIndex];
        /// <summary>
        /// Currently hovered tool, tied to this <see cref="CakeCoveringToolHover"/> hover.
        /// </summary>
        public MovableTool HoveredTool { get; protected set; }

        /// <summary>
        /// Set only by the covering decoration overload. When it is non-null it outranks
        /// ProductGroup and LooseProductInTool in both tag tabs.
        /// </summary>
        public CakeCoveringDefinition ProductInTool { get; protected set; }   

        /// <summary>
        /// Loose product resolved from a topping tool's or measuring cup's loose product ID; it has
        /// the lowest priority in the tag tabs.
        /// </summary>
        public LooseProductDispenserData LooseProductInTool { get; protected set; }

        /// <summary>
        /// Product group from a filling tool or a measuring cup. It is checked before
        /// LooseProductInTool, so a measuring cup that has both shows the group's tags.
        /// </summary>
        public ProductGroup ProductGroup {get; protected set;}

        #endregion



        /// <summary>
        /// Inits the hover, used for initialize the view
        /// </summary>
        public void Initialize()
        {
            // Repeated calls return here, so the tab list is built only once.
            if (this.Initialized)
                return;

            InitView();

            this.Initialized = true;
        }
        /// <summary>
        /// Show CakeCoveringDecorationTool hover data
        /// </summary>
        /// <param name="cakeCoveringDecorationTool">CakeCoveringDecoration that owns this hover</param>
        public void Show(CakeCoveringDecorationTool cakeCoveringDecorationTool)
        {
            // Stored before the null check, so Show(null) leaves HoveredTool null and the next
            // Update hides the panel.
            this.HoveredTool = cakeCoveringDecorationTool;

            if (this.HoveredTool == null)
                return;

            // The protected Show renders the current tab with the previous tool's product data;
            // ShowCurrentTab at the end redraws it with the sources set below.
            Show();

            this.toolName.text = "tool_" + this.HoveredTool.id;
            this.toolIcon.sprite = PresentationUtils.GetIcon(cakeCoveringDecorationTool);
            // Clearing the group and the loose product stops data from a previously hovered tool
            // from winning in the tag tabs; the covering becomes the only possible source.
            this.ProductGroup = null;
            this.LooseProductInTool = null;
            // The null-conditional passes null when the tool holds no covering instance; a null
            // result selects the empty layout below.
            ProductInTool = Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(cakeCoveringDecorationTool.CurrentCoveringDefinitionInstance?.ConfigurationID);
            
            if(ProductInTool != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);

                productName.text = ProductInTool.LocID;
                productIcon.sprite = ProductInTool.IconSprite;
            }
            else
            {
                // With no covering, the header shadow takes the place of the product info section.
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);
            }
            ShowCurrentTab();
        }

        /// <summary>
        /// Show <see cref="ToppingDecorationTool"/> hover data
        /// </summary>
        /// <param name="toppingDecorationTool">ToppingDecorationTool that owns this hover</param>
        public void Show(ToppingDecorationTool toppingDecorationTool)
        {
            this.HoveredTool = toppingDecorationTool;

            if (this.HoveredTool == null)
                return;

            Show();

            this.toolName.text = "tool_" + this.HoveredTool.id;
            this.toolIcon.sprite = PresentationUtils.GetIcon(toppingDecorationTool);
            // The covering and the group are cleared, leaving the loose product as the only source
            // for the tag tabs.
            ProductInTool = null;
            this.ProductGroup = null;
            LooseProductInTool = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(toppingDecorationTool.LooseProductID);

            if (LooseProductInTool  != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);

                productName.text = LooseProductInTool.LocID;
                productIcon.sprite = LooseProductInTool.IconSprite;
            }
            else
            {
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);
            }
            ShowCurrentTab();
        }

        /// <summary>
        /// Show <see cref="MeasuringCup"/> hover data
        /// </summary>
        /// <param name="measuringCup">MeasuringCup that owns this hover</param>
        public void Show (MeasuringCup measuringCup)
        {
            this.HoveredTool = measuringCup;

            if (this.HoveredTool == null)
                return;

            Show();

            this.toolName.text = "tool_" + this.HoveredTool.id;
            this.toolIcon.sprite = PresentationUtils.GetIcon(measuringCup);
            ProductInTool = null;
            this.ProductGroup = null;
            // A measuring cup can fill both the loose product here and, further down, its product
            // group.
            LooseProductInTool = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(measuringCup.LooseProductID);
            if (LooseProductInTool != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);

                productName.text = LooseProductInTool.LocID;
                productIcon.sprite = LooseProductInTool.IconSprite;

                // The group is looked up by the loose product's ID; the quantity label is shown
                // only when a group is found.
                this.ProductGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(LooseProductInTool.ID);

                if(this.ProductGroup != null)
                {
                    productQuantity.gameObject.SetActive(true);
                    // The cup's grams are converted to kilograms before formatting (for example,
                    // 250 g is passed as 0.25).
                    productQuantity.text = PresentationUtils.GetProductCountString(measuringCup.LooseProductGrams * 0.001f, false, false);
                }
            }
            else
            {
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);

                // Without a known loose product, the first virtual product part supplies a custom
                // product. FirstOrDefault yields null when there are no parts, and only the first
                // part is considered.
                var customProductData = measuringCup.VirtualProductPartStats.FirstOrDefault();
                if (customProductData != null)
                {  
                    // A part made of exactly one flavour takes that flavour's group; any other
                    // flavour count falls back to the part's own product ID.
                    if (customProductData.takenFlavours.Count == 1)
                    {
                        this.ProductGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(customProductData.takenFlavours.ElementAt(0).Key);
                    }
                    else
                    {
                        this.ProductGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(customProductData.productID);
                    }
                    // A found group restores the product header that was just hidden and shows the
                    // part quantity rounded up (for example, 2.3 becomes 3).
                    if (this.ProductGroup != null)
                    {
                        headerShadow.SetActive(false);
                        productInfoContent.SetActive(true);
                        productName.text = "product_" + this.ProductGroup.id.ToString();
                        productIcon.sprite = this.ProductGroup.icon;

                        productQuantity.gameObject.SetActive(true);
                        productQuantity.text = PresentationUtils.GetProductCountString(Mathf.Ceil(customProductData.quantity), true);
                    }
                }
            }
            ShowCurrentTab();
        }
        /// <summary>
        /// The shown quantity comes from the caller rather than the tool, while the product group
        /// comes from the tool's ProductID.
        /// </summary>
        public void Show(FillingDecorationTool fillingDecorationTool, float quantity)
        {
            this.HoveredTool = fillingDecorationTool;

            if (this.HoveredTool == null)
                return;

            Show();

            this.toolName.text = "tool_" + this.HoveredTool.id;
            this.toolIcon.sprite = PresentationUtils.GetIcon(fillingDecorationTool);
            ProductInTool = null;
            LooseProductInTool = null;
            this.ProductGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(fillingDecorationTool.ProductID);

            if (this.ProductGroup != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);

                productName.text = "product_" + this.ProductGroup.id.ToString();
                productIcon.sprite = this.ProductGroup.icon;

                productQuantity.gameObject.SetActive(true);
                productQuantity.text = PresentationUtils.GetProductCountString(this.ProductGroup, quantity, "");
            }
            else
            {
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);
            }
            ShowCurrentTab();
        }
        protected override void Update()
        {
            base.Update();

            // Unlike the dispenser hover, tab switching here is not blocked while a generic window
            // is open. The input hides the current tab, advances the index and renders the next
            // tab.
            HandleHoverContentInput(() =>
            {
                this.CurrentTab.Hide();

                NextTab();

                ShowCurrentTab();
            });

            if (scrollbar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(this.scrollbar, 10, false, true);
            }

            // A tool cleared by Show(null) hides the panel on the next frame.
            if (this.HoveredTool == null)
                Hide();
        }

        /// <summary>
        /// Init all hover tabs
        /// </summary>
        protected void InitView()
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
        protected void Show()
        {
            // Initialize must run before ShowCurrentTab, which reaches allTabs through
            // RefreshTabIcons.
            Initialize();
            this.gameObject.SetActive(true);
            // Reset on every show so that a tool without a quantity never keeps the previous
            // tool's count on screen.
            this.productQuantity.gameObject.SetActive(false);  
            ShowCurrentTab();
        }
        /// <summary>
        /// Show try containing product hashtags,
        /// </summary>
        protected void ShowTags()
        {
            // The priority order is covering hashtags, then the product group, then the loose
            // product; when none is set, the tag view keeps its previous content.
            if (ProductInTool != null)
            {
                this.tagView.Show(ProductInTool.Hashtags);
            }
            else if(this.ProductGroup != null)
            {
                this.tagView.Show(this.ProductGroup);
            }
            else if(LooseProductInTool != null)
            {
                // The loose product's hashtags are sorted strongest first by HashtagIntensity
                // before display.
                List<BakingHashtag> hashtagList = Game.Configurations.Baking.Products.FindProductHashtags(LooseProductInTool.ID).OrderByDescending(x => x.HashtagIntensity).ToList();
                this.tagView.Show(hashtagList);
            }
        }
        /// <summary>
        /// Show binary tags containing hashtags that have binary hashtags definitions associated with them
        /// </summary>
        protected void ShowBinaryTags()
        {
            
            // Uses the same priority as ShowTags. Coverings are looked up by NameID, while groups
            // and loose products are looked up by integer ID, each wrapped in a one-element list.
            if(ProductInTool != null)
            {
                List<string> categories = Game.Configurations.Baking.HashtagsConfiguration.GetBinaryhashtagsFromCovering(new List<string>() { ProductInTool.NameID});
                binaryTagView.Show(categories);
            }
            else if(this.ProductGroup != null)
            {
                List<string> categories = Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(new List<int>() { this.ProductGroup.id });
                binaryTagView.Show(categories);
            }
            else if(LooseProductInTool != null)
            {
                List<string> categories = Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(new List<int>() { LooseProductInTool.ID });
                binaryTagView.Show(categories);
            }
        }

        /// <summary>
        /// Update the current tab index and highlight the tab icon based on the current tab
        /// </summary>
        protected void ShowCurrentTab()
        {
            // Only indices 0 and 1 render content, matching the two tabs InitView adds.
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
        protected void RefreshTabIcons()
        {
            // Example: at index 0 with two icons, icon 0 gets the active sprite and icon 1 the
            // inactive one; icons beyond the tab count are left untouched.
            for(int i = 0; i < this.tabIcons.Count && i < this.allTabs.Count; i++)
                this.tabIcons[i].sprite = (i == this.CurrentTabIndex) ? this.activeTabIcon : this.inactiveTabIcon;
        }

        protected void NextTab()
        {
            // With two tabs, index 1 wraps to (1 + 1) % 2 = 0.
            this.CurrentTabIndex = (this.CurrentTabIndex + 1) % this.allTabs.Count;
        }
    }
}

/*
 * Fills a hover panel for a raw dough with its name, amount and icon, plus two switchable tabs of
 * hashtags. Show(RawDough) stores the dough and writes the header fields, then lazily builds the
 * tab list and draws the current tab. Each Update shows a left-click hint based on what the
 * kitchen input is hovering. It also cycles tabs on hover-content input, drives the scrollbar and
 * hides the panel once no dough is stored.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using CS.GUI;

namespace Baking.GUI.Hovers
{
    internal class DoughHover:GUIObjectHover
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI cakeName;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI cakeQuantity;
        [SerializeField]
        private Image cakeIcon;
        [SerializeField]
        private Scrollbar scrollbar;
        [SerializeField]
        private CakeHoverTagsView tagView;
        [SerializeField]
        private ProductHoverBinaryTagsView binaryTagView;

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

        /// <summary>
        /// The order here sets the indices ShowCurrentTab switches on: 0 is weighted tags and 1 is
        /// binary tags.
        /// </summary>
        private List<ProductHoverTab> allTabs;
        public bool Initialized { get; private set; }
        public int CurrentTabIndex { get; private set; }
        public IReadOnlyList<ProductHoverTab> Tabs => allTabs;
        public ProductHoverTab CurrentTab => Tabs[CurrentTabIndex];

        public RawDough HoveredDough { get; private set; }

        public void Initialize()
        {
            if (Initialized) { return; }

            InitView();
            Initialized = true;
        }


        protected void Show()
        {
            Initialize();

            gameObject.SetActive(true);

            ShowCurrentTab();
        }

        public void Show(RawDough rawdough)
        {
            HoveredDough = rawdough;
            // A result of -1 means no known recipe matched, and the name is then built from the
            // dough's id. Otherwise the name is the recipe prefix plus the dough component for
            // that index.
            int knownRecipeIndex = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(rawdough.DoughIngredients);
            cakeQuantity.text = $"{PresentationUtils.GetProductCountString(rawdough.MillilitersVolume, true, false)}";
            cakeName.text = knownRecipeIndex == -1 ? $"dummy_{rawdough.id}" : $"{BakingRecipeComponent.prefix}{Game.Configurations.Baking.Recipes.GetDoughComponent(knownRecipeIndex)}";
            cakeIcon.sprite = rawdough.Icon;
            // The icon component is disabled when the dough has no sprite.
            cakeIcon.enabled = cakeIcon.sprite != null;
            Show();
        }

        protected void ShowCurrentTab()
        {
            // An index other than 0 or 1 draws nothing and leaves the title as it was, but the
            // icons are refreshed either way.
            switch (CurrentTabIndex)
            {
                case 0:
                    {
                        ShowTags(); 
                        tabTitle.text = tagsLocID;
                        break;
                    }
                case 1:
                    {
                        ShowBinaryTags();
                        tabTitle.text = binaryTagsLocID;
                        break;
                    }
            }
            RefreshTabIcons();
        }

        protected void RefreshTabIcons()
        {
            for (int tabIndex = 0; tabIndex < tabIcons.Count && tabIndex < allTabs.Count; tabIndex++)
            {
                tabIcons[tabIndex].sprite = tabIndex == CurrentTabIndex ? activeTabIcon : inactiveTabIcon;
            }
        }

        protected void NextTab()
        {
            // The outgoing tab is hidden before advancing, so only one tab view is visible. With
            // two tabs, index 1 wraps to (1 + 1) % 2 = 0.
            CurrentTab.Hide();
            CurrentTabIndex = (CurrentTabIndex + 1) % allTabs.Count;
            ShowCurrentTab();
        }

        private void ShowTags()
        {
            // Intensities are passed on as CalculateHashtags yields them, without the percentage
            // scaling or sorting used in the dispenser hover.
            tagView.Show(DoughStats
                .CalculateHashtags(BakingProductStats.GetBakingProductStats(HoveredDough.DoughIngredients))
                .Select(elem => new BakingHashtag(elem.Key, elem.Value)).ToList());
        }

        private void ShowBinaryTags()
        {
            // The ingredient dictionary's keys serve as the product IDs for the binary tag lookup.
            List<string> binaryHashtags =
                Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(HoveredDough.DoughIngredients.Keys.ToList());
            binaryTagView.Show(binaryHashtags);
        }

        private void InitView()
        {
            allTabs = new List<ProductHoverTab>
            {
                tagView,
                binaryTagView
            };
        }

        protected override void Update()
        {
            base.Update();

            // InfiniteProduct is tested first, so an object matching both types gets the pickup
            // hint.
            if(Game.KitchenServices.KitchenInput.CurrentHovered is InfiniteProduct)
            {
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            }
            else if(Game.KitchenServices.KitchenInput.CurrentHovered is Product)
            {
                Game.Input.LeftClick.ShowUIHint("tut_buyprod");
            }

            // Unlike the dispenser hovers, tab switching here runs even while a generic window is
            // open.
            HandleHoverContentInput(() =>
            {
                NextTab();
            });

            if (scrollbar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10, false);
            }

            if (HoveredDough == null)
            {
                Hide();
            }
        }
    }
}

/*
 * Fills a hover panel for a Cake with its recipe name, icon and slice count, plus three tabs for
 * tags, binary tags and fillings that the player can cycle through. Show(Cake) stores the cake and
 * sets the header. It then builds the tab list on first use, activates the object and shows the
 * tab at CurrentTabIndex. Each frame, Update shows input hints, passes NextTab to the hover input
 * handling, drives the scrollbar and hides the panel once there is no hovered cake. The order of
 * tabs in InitView must match the index cases in ShowCurrentTab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Hovers
{
    public class CakeHover : CS.GUI.GUIObjectHover
    {
        public bool Initialized { get; private set; } = false;
        [SerializeField] private AutoLocalizedTextMeshProUGUI cakeName;
        [SerializeField] private Image cakeIcon;
        [SerializeField] private TMPro.TextMeshProUGUI sliceCount;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private CakeHoverTagsView tagView;
        [SerializeField] private ProductHoverBinaryTagsView binaryTagView;
        [SerializeField] private CakeHoverFillingsView fillingsView;
        [SerializeField] private AutoLocalizedTextMeshProUGUI tabTitle;
        [SerializeField] private string fillingsLocID;
        [SerializeField] private string tagsLocID;
        [SerializeField] private string binaryTagsLocID;
        [SerializeField] private List<Image> tabIcons;
        [SerializeField] private Sprite activeTabIcon;
        [SerializeField] private Sprite inactiveTabIcon;
        [SerializeField] private bool stackFillings;
        [SerializeField] private bool sortFillingsFromTop;
        private List<ProductHoverTab> allTabs;
        /// <summary>
        /// Show does not reset this, so a new hover opens on the tab that was last selected.
        /// </summary>
        public int CurrentTabIndex { get; private set; }
        public IReadOnlyList<ProductHoverTab> Tabs => allTabs;
        /// <summary>
        /// This indexes allTabs, so it is only valid after Initialize has built the list.
        /// </summary>
        public ProductHoverTab CurrentTab => Tabs[CurrentTabIndex];
        public Cake HoveredCake { get; private set; }

        /// <summary>
        /// Builds the tab list only once; later calls return early and do not rebuild it.
        /// </summary>
        public void Initialize()
        {
            if (Initialized)
                return;
            InitView();
            Initialized = true;
        }

        public void Show(Cake cake)
        {
            HoveredCake = cake;
            // A result of -1 means no recipe matched the cake; it selects the home-made key below
            // and is also passed to GetRecipeImage.
            int recipeID = Game.Configurations.Baking.Recipes.EvaluateCakeWithRecipes(cake);

            cakeName.text = recipeID != -1 ? CakeRecipe.prefix + recipeID : Game.Configurations.Baking.Common.HomeMadeLockKey;
            Sprite recipeImage = Game.Configurations.Baking.Recipes.GetRecipeImage(recipeID);
            cakeIcon.sprite = recipeImage;
            // Turns the Image off when no sprite came back, so no empty icon is drawn.
            cakeIcon.enabled = cakeIcon.sprite != null;
            sliceCount.text = cake.WholeStackCurrentRoundedPortionCount.ToString();
            Show();
        }

        protected void Show()
        {
            // Initialize must run before the tab is shown, because ShowCurrentTab and
            // RefreshTabIcons both read allTabs.
            Initialize();
            gameObject.SetActive(true);
            ShowCurrentTab();
        }

        protected void ShowCurrentTab()
        {
            // The cases follow the order set in InitView: 0 is tags, 1 is binary tags and 2 is
            // fillings. Any other index shows no tab, but the icons are still refreshed.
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
                    ShowFillings();
                    tabTitle.text = fillingsLocID;
                    break;
            }

            RefreshTabIcons();
        }

        protected void RefreshTabIcons()
        {
            // The loop is bounded by both counts, so extra icons or extra tabs are skipped instead
            // of indexed past the end.
            for (int i = 0; i < tabIcons.Count && i < allTabs.Count; i++)
            {
                tabIcons[i].sprite = i == CurrentTabIndex ? activeTabIcon : inactiveTabIcon;
            }
        }

        protected void NextTab()
        {
            // Hides the outgoing tab before switching, so that only one tab view stays visible.
            CurrentTab.Hide();
            // The index wraps around: with three tabs, index 2 advances to 0.
            CurrentTabIndex = (CurrentTabIndex + 1) % allTabs.Count;
            ShowCurrentTab();
        }

        private void ShowTags()
        {
            tagView.Show(HoveredCake.GetAllBakingHashtags(true));
        }

        private void ShowBinaryTags()
        {
            List<string> cakeBinaryHashtags = Game.Configurations.Baking.HashtagsConfiguration.GetCakeBinaryHashtags(HoveredCake);
            binaryTagView.Show(cakeBinaryHashtags);
        }

        private void ShowFillings()
        {
            Cake current = HoveredCake;
            // Sums the filling amounts for each product ID across the whole stack. For example,
            // two layers of product 5 with 0.5 each give a single entry 5 → 1.0.
            Dictionary<int, float> countedFillings = new Dictionary<int, float>();
            while (current != null)
            {
                if (current.IsFilling)
                {
                    if (!countedFillings.ContainsKey(current.FillingProductID))
                    {
                        countedFillings.Add(current.FillingProductID, current.FillingValue);
                    }
                    else
                    {
                        countedFillings[current.FillingProductID] += current.FillingValue;
                    }
                }

                // Moves to the next stacked cake and stops when there is none.
                current = current.StackingComponent.StackedCake;
            }

            fillingsView.Show(countedFillings.ToList());
        }

        private void InitView()
        {
            // The order here defines the tab indices that ShowCurrentTab and NextTab use.
            allTabs = new List<ProductHoverTab>
            {
                tagView,
                binaryTagView,
                fillingsView
            };
        }

        protected override void Update()
        {
            base.Update();
            // InfiniteProduct is tested first, so its pickup hint wins whenever both type tests
            // would match.
            if (Game.KitchenServices.KitchenInput.CurrentHovered is InfiniteProduct)
            {
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            }
            else if (Game.KitchenServices.KitchenInput.CurrentHovered is Product)
            {
                Game.Input.LeftClick.ShowUIHint("tut_buyprod");
            }

            // NextTab is handed to the base hover input handling as its action for changing tabs.
            HandleHoverContentInput(NextTab);

            // The scrollbar is only driven while it is active and enabled.
            if (scrollbar.isActiveAndEnabled)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10, false, true);
            }

            // Hides the panel while no cake is set, for example after Show was called with null.
            if (HoveredCake == null)
            {
                Hide();
            }
        }
    }
}

/*
 * Fills a hover panel for a dough dispenser with the dough's name, icon and amount, the pieces it
 * can still produce, a baking time split into minutes and seconds, and two switchable tabs of
 * hashtags. Show(BakingDoughDispenser) stores the dispenser and writes the header and timer
 * labels. The private Show then lazily builds the tab list and draws the current tab. Update
 * cycles tabs on hover-content input, drives the scrollbar and hides the panel once the stored
 * dispenser is null. CurrentTabIndex is never reset, so the panel reopens on the last tab viewed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using Baking.GUI.Hovers;

using CS.GUI;


namespace Baking.GUI.Hovers
{
    public class DoughDispenserHover : GUIObjectHover
    {

        [SerializeField]
        private TextMeshProUGUI cakesProduceLeftLabel;
        [SerializeField]
        private GameObject cakesProduceLeftParent;
        [SerializeField]
        private Image doughIcon;
        [SerializeField]
        private GameObject windowContentObject;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI doughNameLabel;
        [SerializeField]
        private TextMeshProUGUI doughGramsLabel;
        [SerializeField]
        private CakeHoverTagsView tagView;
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

        /// <summary>
        /// Each record gets the same baking time, so several timer displays in the panel stay in
        /// step.
        /// </summary>
        [SerializeField]
        private List<CakeBakingTimePropertiesRecord> cakeBakingTimePropertiesCollection;

        /// <summary>
        /// The order here sets the indices that ShowCurrentTab switches on: index 0 is the weighted
        /// tag view and index 1 is the binary tag view. It stays null until Initialize runs.
        /// </summary>
        private List<ProductHoverTab> allTabs;
        public bool Initialized { get; private set; }
        public int CurrentTabIndex { get; private set; }
        public IReadOnlyList<ProductHoverTab> Tabs => allTabs;
        public ProductHoverTab CurrentTab => Tabs[CurrentTabIndex];

        public BakingDoughDispenser HoveredDispenser { get; private set; }

        [Serializable]
        private class CakeBakingTimePropertiesRecord
        {
            [SerializeField]
            private GameObject controlRootObject;
            [SerializeField]
            private TextMeshProUGUI timerSecondsLabel;
            [SerializeField]
            private TextMeshProUGUI timerMinutesLabel;

            /// <summary>
            /// Only the Minutes and Seconds parts of the TimeSpan are read. So 95 s shows 1 and 35,
            /// 60 s shows 1 with the seconds label hidden, and 3600 s has both parts at 0 and hides
            /// the whole control. Zero or sub-second input also hides it.
            /// </summary>
            public void UpdateBakingTimeLabel(float bakingSeconds)
            {
                TimeSpan bakingTime = TimeSpan.FromSeconds(bakingSeconds);

                controlRootObject.gameObject.SetActive(bakingTime.Seconds > 0 || bakingTime.Minutes > 0);

                timerSecondsLabel.gameObject.SetActive(bakingTime.Seconds > 0);
                timerSecondsLabel.text = bakingTime.Seconds.ToString();

                timerMinutesLabel.gameObject.SetActive(bakingTime.Minutes > 0);
                timerMinutesLabel.text = bakingTime.Minutes.ToString();
            }
        }

        public void Initialize()
        {
            // Repeated calls return here, so the tab list is built once per instance.
            if (Initialized) { return; }

            InitView();
            Initialized = true;
        }

        public void Show(BakingDoughDispenser doughDispenser)
        {
            // The dispenser is stored before the null check, so Update sees null on the next frame
            // and hides the panel.
            HoveredDispenser = doughDispenser;

            if (HoveredDispenser == null) { return; }

            // The labels are written before the panel is activated. Show() calls Initialize
            // itself, so a first call needs no prior setup.
            UpdateDoughInfo();
            UpdateBakingTimeLabel();
            Show();
        }

        private void Update()
        {
            // Tab switching is skipped while any generic window is open. The callback hides the
            // old tab before advancing, so only one tab view is visible.
            if (!GUIGenericWindow.AnyWindowActive)
            {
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

            if(HoveredDispenser == null)
            {
                Hide();
            }
        }

        private void InitView()
        {
            // This list must exist before ShowCurrentTab, RefreshTabIcons or NextTab run, since
            // they read its count.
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

            // The pieces-left row is hidden for an empty dispenser, though UpdateDoughInfo still
            // writes its label.
            cakesProduceLeftParent.SetActive(!HoveredDispenser.IsEmpty);
            ShowCurrentTab();
        }

        private void ShowTags()
        {
            // The content area is hidden when the dispenser is empty, but the tag view is still
            // filled.
            windowContentObject.SetActive(!HoveredDispenser.IsEmpty);
            tagView.Show(GetHashtags());
        }

        private void ShowBinaryTags()
        {
            windowContentObject.SetActive(!HoveredDispenser.IsEmpty);
            binaryTagView.Show(GetBinaryHashtags());
        }

        private List<BakingHashtag> GetHashtags()
        {
            List<BakingProductStats> bakingProductStats = BakingProductStats.GetBakingProductStats(HoveredDispenser.CurrentRawDoughIngredients);
            List<BakingHashtag> bakingHashtags = DoughStats.CalculateHashtags(bakingProductStats)
                .Select(x => new BakingHashtag(x.Key, x.Value)).ToList();

            // Intensities are rescaled to percentages of their total and then sorted highest
            // first. For example, raw values 2 and 6 sum to 8, become 25 and 75, and are listed as
            // 75 then 25.
            float intensitySum = bakingHashtags.Sum(element => element.HashtagIntensity);
            foreach (BakingHashtag bakingHashtag in bakingHashtags)
            {
                bakingHashtag.SetIntensity(bakingHashtag.HashtagIntensity / intensitySum * 100);
            }
            bakingHashtags.Sort(BakingHashtag.IntensityBasedDescendingComparer);

            return bakingHashtags;
        }

        private List<string> GetBinaryHashtags()
        {
            List<BakingProductStats> bakingProductStats = BakingProductStats.GetBakingProductStats(HoveredDispenser.CurrentRawDoughIngredients);
            // Binary tags are taken from the product IDs of the current raw dough ingredients, not
            // from their intensities.
            return Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(bakingProductStats.Select(x=>x.ProductID).ToList());
        }

        private void ShowCurrentTab()
        {
            // An index other than 0 or 1 draws no tab and leaves the title unchanged, but the
            // icons are still refreshed.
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
            // The loop stops at the shorter of the icon and tab lists, so surplus icons keep
            // whatever sprite they had.
            for (int tabIndex = 0; tabIndex < tabIcons.Count && tabIndex < allTabs.Count; tabIndex++)
            {
                tabIcons[tabIndex].sprite = tabIndex == CurrentTabIndex ? activeTabIcon : inactiveTabIcon;
            }
        }

        private void NextTab()
        {
            // The index wraps around the tab count: with two tabs, index 1 advances to (1 + 1) % 2
            // = 0.
            CurrentTabIndex = (CurrentTabIndex + 1) % allTabs.Count;
        }

        private void UpdateDoughInfo()
        {
            // The returned ID selects the definition. When it equals -1, the name uses the common
            // home-made key instead of the recipe component.
            int doughDefinitionID = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(HoveredDispenser.CurrentRawDoughIngredients);
            DoughDefinition doughDefinition = Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition(doughDefinitionID);
            
            // The icon, name and amount appear only when a definition was found and the dispenser
            // holds dough.
            doughIcon.gameObject.SetActive(doughDefinition != null && !HoveredDispenser.IsEmpty);
            doughNameLabel.gameObject.SetActive(doughDefinition != null && !HoveredDispenser.IsEmpty);
            doughGramsLabel.gameObject.SetActive(doughDefinition != null && !HoveredDispenser.IsEmpty);

            if (doughDefinition != null)
            {
                // The displayed amount is the sum of Volume over every ingredient's product stats.
                float volume = BakingProductStats.GetBakingProductStats(HoveredDispenser.CurrentRawDoughIngredients).Sum(element => element.Volume);

                string nameKey = doughDefinitionID == -1 ? Game.Configurations.Baking.Common.HomeMadeLockKey: $"{BakingRecipeComponent.prefix}{Game.Configurations.Baking.Recipes.GetDoughComponent(doughDefinitionID)}";
                doughNameLabel.text = nameKey;
                doughGramsLabel.text = $"{PresentationUtils.GetProductCountString(volume, true, false)}";
            }

            cakesProduceLeftLabel.text = $"{HoveredDispenser.CalculatePiecesCanProduce()}";
        }

        private void UpdateBakingTimeLabel()
        {
            if (HoveredDispenser == null)
            {
                cakeBakingTimePropertiesCollection.ForEach(element => element.UpdateBakingTimeLabel(0f));
                return;
            }

            BakingParameters bakingParameters = HoveredDispenser.GetCakeBakingParameters();
            // A dispenser without baking parameters counts as zero seconds, which hides every
            // timer control.
            float bakingSeconds = bakingParameters != null ? bakingParameters.PreferredSecondsTime : 0f;
            cakeBakingTimePropertiesCollection.ForEach(element => element.UpdateBakingTimeLabel(bakingSeconds));
        }
    }
}

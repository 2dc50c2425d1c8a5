/*
 * Slide-in filter panel for the recipe list, holding the tags selected across all groups and
 * whether recipes must match all or any of them. Show stores a callback, animates the panel in and
 * rebuilds the groups from the hashtag configuration only when reloadView is set. Hide animates
 * the panel out and always runs the stored callback through ApplyFilters. A language change marks
 * the groups for rebuilding and clears every selection. Update lets a joystick drive the
 * scrollbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using static Baking.GUI.PhoneUI.Bakedex.FiltersView;

namespace Baking.GUI.PhoneUI.Bakedex
{
    public class FiltersView : MonoBehaviour
    {
        [SerializeField] protected RectTransform filtersView;
        [SerializeField] protected SimpleUITweenAnimation filtersAnimation;

        [SerializeField] protected FilterGroupsPanel filterGroups;

        [SerializeField] protected AutoLocalizedTextMeshProUGUI toggleInfoLabel;

        [SerializeField] private string modeAllLocID;
        [SerializeField] private string modeAnyLocID;

        [SerializeField] private Scrollbar scrollbar;

        /// <summary>
        /// Starts true so the first Show builds the groups. OnLanguageChange sets it again because
        /// tag order and labels depend on the language.
        /// </summary>
        private bool reloadView = true;

        private float scrollSpeed = 10f;

        /// <summary>
        /// Replaced on every Show; Hide invokes whichever callback the last Show passed, or nothing
        /// if that was null.
        /// </summary>
        private Action onApplyFilters;

        public IEnumerable<string> TagFilters
        {
            get
            {
                // Lazily evaluated, so the current selection is read whenever a caller enumerates
                // it.
                return filterGroups.DisplayedElements.ToList().SelectMany(x => x.SelectedTags);
            }
        }

        /// <summary>
        /// Defaults to FindWithAllTags, the enum's first value, until ToggleModeAction is called.
        /// </summary>
        public FilterMode CurrentFilterMode { get; private set; }

        public float AnimationTime
        {
            get
            {
                return filtersAnimation.AnimationTime;
            }
        }

        public void ResetFiltersView()
        {
            filtersAnimation.ResetToEnd(filtersView);
        }

        public void Show(Action onApplyFilters = null)
        {
            this.onApplyFilters = onApplyFilters;

            filtersAnimation.AnimateToStart(filtersView, () => filtersView.gameObject.SetActive(true));

            if (reloadView)
            {
                // One list of category names per configured entry; FilterGroupsPanel turns each
                // list into one FilterTagsGroup.
                List<List<string>> tempDatas = new List<List<string>>();

                foreach (var filterData in Game.Configurations.Baking.HashtagsConfiguration.HashtagConnectedCategoriesDatas)
                {
                    tempDatas.Add(filterData.ConnectedCategoriesNames);
                }

                filterGroups.UpdateView(tempDatas);

                reloadView = false;
            }
        }

        public void Hide()
        {
            filtersAnimation.AnimateToEnd(filtersView, null, () => filtersView.gameObject.SetActive(false));

            // Runs right after the hide animation is started, so closing the panel always applies
            // the filters.
            ApplyFilters();
        }

        public void ApplyFilters()
        {
            onApplyFilters?.Invoke();
        }

        /// <summary>
        /// Switches the match mode and updates the info label to match.
        /// </summary>
        public void ToggleModeAction(bool allTags)
        {
            if (allTags)
            {
                this.CurrentFilterMode = FilterMode.FindWithAllTags;
            }
            else
            {
                CurrentFilterMode = FilterMode.FindWithAnyTag;
            }

            UpdateInfoLabel();
        }

        public void DeselectAllTagsAction()
        {
            // Deselects every button in every displayed group, which empties TagFilters.
            filterGroups.DisplayedElements.ToList().ForEach(x => x.FilterTagButtons.ForEach(y => y.Deselect()));
        }

        private void UpdateInfoLabel()
        {
            switch (CurrentFilterMode)
            {
                case FilterMode.FindWithAllTags:  
                    // The label receives the localization ID for the mode, not resolved text.
                    toggleInfoLabel.text = modeAllLocID;
                break;

                case FilterMode.FindWithAnyTag:
                    toggleInfoLabel.text = modeAnyLocID;
                break;
            }
        }

        private void Awake()
        {
            // Sets the label for the default mode before any toggle happens.
            UpdateInfoLabel();
            Localization.OnLanguageChange += OnLanguageChange;
        }

        private void OnDestroy()
        {
            Localization.OnLanguageChange -= OnLanguageChange;
        }

        private void OnLanguageChange(string language)
        {
            reloadView = true;

            // Cleared because the groups will be rebuilt on the next Show, so no selection carries
            // across a language change.
            DeselectAllTagsAction();
        }

        [ContextMenu("Save position as start")]
        private void SaveStartPosition()
        {
            filtersAnimation.SetStart(filtersView);
        }

        [ContextMenu("Save position as end")]
        private void SaveEndPosition()
        {
            filtersAnimation.SetEnd(filtersView);
        }

        private void Update()
        {
            // Scrolling is driven only under joystick control.
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, true);
            }
        }

        [Serializable]
        public class FilterGroupsPanel : UIContentPanel<FiltersView, FilterTagsGroup, List<string>>
        {
            protected override void SetData(FilterTagsGroup uiElement, List<string> dataElement)
            {
                uiElement.CreateTagsForCategories(dataElement);
            }
        }

        /// <summary>
        /// How selected tags are matched against a recipe's tags: all of them must be present, or
        /// at least one.
        /// </summary>
        public enum FilterMode
        {
            FindWithAllTags,
            FindWithAnyTag
        }
    }
}

/*
 * Lets the player pick ingredients to filter recipes by, from a list of every product used by any
 * recipe. Toggle rows are edited freely, and CurrentFilter changes only when Apply copies the
 * selected ids or Clear empties it. Each show resyncs the rows from CurrentFilter and resets the
 * search box. OnToggleChanged keeps Apply enabled only while the selection differs from the stored
 * filter, and the search box hides rows whose name text lacks the typed text.
 */
namespace Sushi.GUI.Phone
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Baking.GUI.PhoneUI;
    using CS.GUI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using LanleTix;

    [AddComponentMenu("Sushi Recipe Filters App View")]
    public class RecipeFiltersAppView : MobileAppView
    {
        [Serializable]
        public class IngredientsListPanel : UIContentPanel<RecipeFiltersAppView, FiltersIngredientButton, ProductGroup>
        {
            protected override void SetData(FiltersIngredientButton uiElement, ProductGroup dataElement)
            {
                // Alternates backgrounds by row index: index 0 takes the even colour, index 1 the
                // odd one, index 2 the even one again.
                uiElement.SetData(dataElement, spawnedObjects.IndexOf(uiElement) % 2 == 0);
            }
        }
        
        private const string SEARCH_FIELD_LABEL = "lb_search";

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button applyButton;
        
        [SerializeField]
        private Button clearButton;

        [SerializeField]
        private TMP_InputField searchField;

        [SerializeField]
        private Button clearSearchFieldButton;
        
        [SerializeField]
        private IngredientsListPanel ingredientsListPanel;

        public RecipeFilter CurrentFilter { get; private set; } = new RecipeFilter();

        protected override bool ShouldDisplayVirtualCursor => false;

        protected override void Awake()
        {
            base.Awake();
            
            backButton.onClick.AddListener(() => Back());
            applyButton.onClick.AddListener(ApplyFilter);
            clearButton.onClick.AddListener(ClearFilter);
            clearSearchFieldButton.onClick.AddListener(ClearSearchField);
            searchField.onValueChanged.AddListener(OnSearchFieldChanged);
        }

        protected override void InitView()
        {
            base.InitView();
            
            // Every product id required by any recipe, each taken once, turned into product groups
            // in first-seen order.
            ingredientsListPanel.UpdateView(Game.Configurations.Sushi.Recipes.SushiRecipes
                .SelectMany(x => x.RequiredProducts.Select(y => y.ProductData.ProductId))
                .Distinct()
                .Select(prodId => Game.Configurations.Common.Products.GetProductByID(prodId))
                .ToArray());
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            Localization.OnLanguageChange += LocalizationOnLanguageChange;
            LocalizationOnLanguageChange(Localization.language);

            // Resetting the search text also reactivates every row.
            ClearSearchField();
            clearButton.interactable = !CurrentFilter.IsEmpty;
            // Apply starts disabled because the rows are about to match CurrentFilter exactly.
            applyButton.interactable = false;

            foreach (var ingredientButton in ingredientsListPanel.SpawnedElements)
            {
                // Unsubscribing during the sync keeps SetSelected from triggering OnToggleChanged.
                // Removing before adding keeps one subscription per button across repeated shows.
                ingredientButton.OnSelectedChanged -= OnToggleChanged;
                ingredientButton.SetSelected(CurrentFilter.ingredients.Contains(ingredientButton.IngredientID), true);
                ingredientButton.OnSelectedChanged += OnToggleChanged;
            }
        }

        protected override void OnHideView()
        {
            base.OnHideView();
            
            Localization.OnLanguageChange -= LocalizationOnLanguageChange;
        }

        private void OnToggleChanged(FiltersIngredientButton changedButton)
        {
            var isFilterDirty = false;
            // Example: stored {3, 5} and selected {3, 7} have equal counts, but Except leaves {7},
            // so Apply is enabled; selected {5, 3} leaves nothing and Apply stays off.
            var selectedIngredientIDs = GetSelectedIngredientIds();
            
            // Mark dirty if there was a change in amount of selected or ids selected.
            if (selectedIngredientIDs.Count() != CurrentFilter.ingredients.Count 
                || selectedIngredientIDs.Except(CurrentFilter.ingredients).Count() != 0)
            {
                isFilterDirty = true;
            }

            applyButton.interactable = isFilterDirty;
        }

        private IEnumerable<int> GetSelectedIngredientIds()
        {
            return ingredientsListPanel.SpawnedElements.Where(x => x.IsSelected).Select(x => x.IngredientID);
        }

        private void ClearFilter()
        {
            // Takes effect at once without Apply; each deselect calls OnToggleChanged against the
            // now empty filter, so Apply ends disabled.
            CurrentFilter.ingredients.Clear();
            foreach (var ingredientButton in ingredientsListPanel.SpawnedElements)
            {
                ingredientButton.SetSelected(false, true);
            }
            
            clearButton.interactable = false;
        }

        private void ApplyFilter()
        {
            CurrentFilter.ingredients.Clear();
            // Copies the selection, including rows hidden by the search, then leaves the view.
            CurrentFilter.ingredients.AddRange(GetSelectedIngredientIds());

            clearButton.interactable = !CurrentFilter.IsEmpty;
            applyButton.interactable = false;
            
            Back();
        }

        private void ClearSearchField()
        {
            searchField.text = string.Empty;
            // Called directly so the rows are reshown regardless of the input field's own event.
            OnSearchFieldChanged(searchField.text);
        }

        private void OnSearchFieldChanged(string enteredText)
        {
            for (var i = 0; i < ingredientsListPanel.SpawnedElements.Count; i++)
            {
                var element = ingredientsListPanel.SpawnedElements[i];
                // Case-insensitive substring match on the row's name text; empty or null input
                // shows every row, e.g. "sal" matches "Salmon".
                var show = enteredText.IsNullOrEmpty() || element.IngredientName.text.IndexOf(enteredText, StringComparison.InvariantCultureIgnoreCase) >= 0;
                element.gameObject.SetActive(show);
            }
        }

        private void Update()
        {
            // Gamepad shortcuts and hints only apply under joystick control.
            if (!Active || !Game.Input.JoystickControl)
            {
                return;
            }
            
            ShowHintsForGamepad(true);
            
            // Each shortcut fires only when its button is interactable, and it goes through
            // onClick like a click.
            if (clearButton.interactable && Game.Input.UICancel2.GetButtonDown())
            {
                clearButton.onClick.Invoke();
            }

            if (applyButton.interactable && Game.Input.UIAccept2.GetButtonDown())
            {
                applyButton.onClick.Invoke();
            }

            // Keeps the scroll view following the gamepad selection among displayed rows.
            GUIJoystickScrollViewUpdater.UpdateSelected(scrollRect, ingredientsListPanel.DisplayedElements);
        }

        private void LocalizationOnLanguageChange(string s)
        {
            LocalizeSearchFieldLabel();
        }

        /// <summary>
        /// The placeholder is cast to TextMeshProUGUI, so it must be one; it is re-set on each
        /// language change while the view is shown.
        /// </summary>
        private void LocalizeSearchFieldLabel()
        {
            ((TextMeshProUGUI) searchField.placeholder).text = Localization.Get(SEARCH_FIELD_LABEL);
        }
    }
}

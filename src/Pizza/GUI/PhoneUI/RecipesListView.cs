/*
 * Phone app screen that holds three recipe tabs selected by index: 0 is the dough recipe tab, 1
 * the sauce tab and 2 the filterable pizza list. Tab clicks, gamepad tab input and showing the
 * view all go through ShowRecipes or ShowFilters. These keep panel visibility and the filter
 * buttons in step with the selected index. The screen also opens the app's details and filters
 * views and clears the list's filters.
 */
using UnityEngine;
using UnityEngine.UI;
using Baking.GUI.PhoneUI;
using CS.GUI;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Recipes List View")]
    public class RecipesListView : MobileAppView
    {
        [SerializeField] private Button filtersButton = default;
        [SerializeField] private Button removeFiltersButton = default;
        [Header("Tabs")]
        [SerializeField] private GUIButtonGroup tabs = default;
        [SerializeField] private PizzaRecipesTabView pizzaRecipesTabView = default;
        [SerializeField] private SauceRecipesTabView sauceRecipesTabView = default;
        [SerializeField] private PizzaRecipesListView pizzaRecipesListView = default;
        [Header("Popups")]
        [SerializeField] private RecipePurchasePopup popup = default;

        #region Properites
        public bool IsInDoughRecipesView => pizzaRecipesTabView.gameObject.activeSelf;
        public bool IsInSauceRecipesView => sauceRecipesTabView.gameObject.activeSelf;
        public PizzaRecipesListView PizzaRecipesListView => pizzaRecipesListView;
        #endregion


        /// <summary>
        /// Tab clicks call ShowRecipes, and the three tab panels build their lists here.
        /// </summary>
        protected override void InitView()
        {
            base.InitView();
            tabs.AddListenerToButtons(ShowRecipes);
            filtersButton.onClick.AddListener(EnableRecipeFiltersView);
            removeFiltersButton.onClick.AddListener(RemoveAllFilters);
            pizzaRecipesTabView.Init();
            sauceRecipesTabView.Init();
            pizzaRecipesListView.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            filtersButton.onClick.RemoveAllListeners();
            removeFiltersButton.onClick.RemoveAllListeners();
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // Reselecting the stored index re-applies the tab selection each time the view is
            // shown.
            tabs.SelectIndex(tabs.SelectedIndex);
        }

        #region Appearance
        public override void Show(bool fromRight)
        {
            // The filter buttons belong only to the pizza list tab, index 2.
            ShowFilters(tabs.SelectedIndex == 2);
            base.Show(fromRight);
        }

        public override void Hide(bool toRight)
        {
            // The filter buttons are hidden whenever the view leaves.
            ShowFilters(false);
            base.Hide(toRight);
        }
        #endregion

        #region InOutFlow
        public void ShowRecipeDetails(PizzaRecipeBase recipe)
        {
            var recipeDetailsView = PhoneController.Me.GetView<PizzaRecipesApp, RecipeDetailsView>();
            // The details view's back button returns here by showing this view from the right.
            recipeDetailsView.ViewOnBack = this;
            recipeDetailsView.SetBackButtonClickAction(() =>
            {
                Show(true);
            });
            recipeDetailsView.PrepareRecipeDetails(recipe);
            recipeDetailsView.Show(true);
        }

        public void BuyRecipe(PizzaRecipeBase recipe)
        {
            popup.Show("0 000", "u wanna?", AcceptRecipePurchase);
        }

        private void AcceptRecipePurchase()
        {

        }
        #endregion

        private void ShowRecipes()
        {
            pizzaRecipesTabView.gameObject.SetActive(tabs.SelectedIndex == 0);
            sauceRecipesTabView.gameObject.SetActive(tabs.SelectedIndex == 1);
            pizzaRecipesListView.gameObject.SetActive(tabs.SelectedIndex == 2);
            ShowFilters(tabs.SelectedIndex == 2);
        }

        private void ShowFilters(bool isActive)
        {
            filtersButton.gameObject.SetActive(isActive);
            removeFiltersButton.gameObject.SetActive(isActive);
            // Remove-filters is clickable only while the list has filters set; a null
            // CurrentFilters means there are none.
            removeFiltersButton.interactable = pizzaRecipesListView.CurrentFilters != null;
        }

        private void EnableRecipeFiltersView()
        {
            PhoneController.Me.GetView<PizzaRecipesApp, PizzaFiltersView>().Show(true);
        }

        private void RemoveAllFilters()
        {
            // Clears the filters view's state, disables remove-filters and then rebuilds the list
            // so it shows all entries.
            PhoneController.Me.GetView<PizzaRecipesApp, PizzaFiltersView>().Filters.RemoveAllFilters();
            removeFiltersButton.interactable = false;
            pizzaRecipesListView.UpdateList();
        }

        private void Update()
        {
            // Gamepad handling runs only while the view is active and a joystick is in control.
            if (!Active || !Game.Input.JoystickControl)
            {
                return;
            }

            ShowHintsForGamepad(true, true, false, "")           ;

            // The negative tab axis moves to the previous tab and the positive axis to the next;
            // ShowRecipes is called right after so the panels and filter buttons match the new
            // index.
            if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative, false))
            {
                tabs.SelectPrevious();
                ShowRecipes();
            }
            else if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Positive, false))
            {
                tabs.SelectNext();
                ShowRecipes();
            }
        }
    }
}

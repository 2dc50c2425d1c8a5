/*
 * Lists, in a phone app view, the recipes the player has not unlocked yet, optionally narrowed by
 * tag filters, and opens a recipe's details when an entry is selected. ToggleFiltersAction shows
 * or hides the filters panel and passes ApplyFilters as the callback that rebuilds the list from
 * the same not-unlocked subset. ShowFilteredRecipes keeps recipes whose main hashtags contain all
 * or any of the selected tags, depending on the filter mode. It hands the result to the list
 * panel, whose elements also carry each recipe's unlock bake-point cost.
 */
namespace Baking.GUI.PhoneUI.Bakedex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using CS.GUI;
    using UnityEngine;

    public class RecipesStoreView : MobileAppView
    {
        #region Fields

        [SerializeField] protected FiltersView filters = default; 
        [SerializeField] private RecipesListPanel recipesListPanel = default;
        [SerializeField] protected RecipeDetailsView recipeDetailsView = default;

        /// <summary>
        /// Tracks whether the filters panel is open; InitView resets it to false while hiding the
        /// panel so the flag and the panel stay in step.
        /// </summary>
        protected bool filtersOn = false;

        #endregion

        #region Initialization

        protected override void InitView()
        {
            base.InitView();

            filtersOn = false;
            filters.Hide();
        }

        public void ToggleFiltersAction()
        {
            if (!filtersOn)
            {
                // ApplyFilters is handed over as the callback that refreshes the list.
                filters.Show(ApplyFilters);
            }
            else
            {
                filters.Hide();
            }
            filtersOn = !filtersOn;
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // Show all of the recipes not unlocked on the list.
            ShowFilteredRecipes(Game.Configurations.Baking.Recipes.AllRecipes.Where(recipe => !Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(ContentUnlockType.Recipe,recipe.ID)));
        }

        protected void ShowFilteredRecipes (IEnumerable<CakeRecipe> cakeRecipes)
        {
            List<CakeRecipe> finalFilteredCakeRecipe = new List<CakeRecipe>();
            List<string> allCurrentTagFilters = filters.TagFilters.ToList();
            // With no selected tags, every given recipe is listed unfiltered.
            if(allCurrentTagFilters.Count > 0)
            {
                foreach(var recipe in cakeRecipes)
                {
                    var cakeTags = recipe.MainHashtags.Select(x => x.Hashtag).ToList();
                    // Example: filters {a, b} and recipe tags {a, c} keep the recipe under
                    // FindWithAnyTag but drop it under FindWithAllTags; a mode matching neither
                    // case adds nothing.
                    switch(filters.CurrentFilterMode)
                    {
                        case FiltersView.FilterMode.FindWithAllTags:
                        {
                            if(allCurrentTagFilters.All(x => cakeTags.Contains(x)))
                            {
                                finalFilteredCakeRecipe.Add(recipe);
                            }
                            break;
                        }
                        case FiltersView.FilterMode.FindWithAnyTag:
                        {
                            if(allCurrentTagFilters.Any(x => cakeTags.Contains(x)))
                            {
                                finalFilteredCakeRecipe.Add(recipe);
                            }
                            break;
                        }
                    }
                }
                recipesListPanel.UpdateView(finalFilteredCakeRecipe);
            }
            else
            {
                recipesListPanel.UpdateView(cakeRecipes.ToList());
            }
        }

        /// <summary>
        /// Filters are applied to the same not-unlocked subset that OnShowView lists.
        /// </summary>
        protected void ApplyFilters()
        {
            ShowFilteredRecipes(Game.Configurations.Baking.Recipes.AllRecipes.Where(recipe => !Game.Services.GetService<BakingService>().ContentUnlock.IsUnlocked(ContentUnlockType.Recipe,recipe.ID)));
        }

        protected void ShowRecipeDetails(int id)
        {
            recipeDetailsView.SetData(id);
            recipeDetailsView.Show();
        }

        #endregion

        #region Panel Classes

        [Serializable]
        public class RecipesListPanel : UIContentPanel<RecipesStoreView, RecipesStoreElement, CakeRecipe>
        {
            protected override void SetData(RecipesStoreElement uiElement, CakeRecipe dataElement)
            {
                // Each element also receives the bake points needed to unlock its recipe.
                uiElement.SetData(dataElement, Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(ContentUnlockType.Recipe, dataElement.ID));
                // Selecting an element opens its recipe through ShowRecipeDetails, which loads the
                // data before showing the details view.
                uiElement.OnSelect += parentBehaviour.ShowRecipeDetails;
            }
        }

        #endregion
    }
}

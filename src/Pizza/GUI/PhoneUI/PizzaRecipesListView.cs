using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using CS.GUI;
using UnityEngine;

namespace Pizza.GUI.PhoneUI
{
    /// <summary>
    /// Filterable tab of the recipes app: all known dough and sauce recipes, narrowed by the filter
    /// chosen in the filters view. CurrentFilters is null while no filter is set.
    /// </summary>
    [AddComponentMenu("UI Pizza Recipes Filtered List")]
    public class PizzaRecipesListView : RecipesListViewTab
    {
        private PizzaFilters filters;

        public PizzaFilters.PizzaFilter CurrentFilters { get; private set; }

        public new void Init()
        {
            if (filters == null && PhoneController.Me != null)
            {
                filters = PhoneController.Me.GetView<PizzaRecipesApp, PizzaFiltersView>()?.Filters;
                if (filters != null)
                {
                    filters.OnFiltersSelected += OnFiltersSelected;
                }
            }
            UpdateList();
        }

        private void OnDestroy()
        {
            if (filters != null)
            {
                filters.OnFiltersSelected -= OnFiltersSelected;
            }
        }

        private void OnFiltersSelected(PizzaFilters.PizzaFilter filter)
        {
            // A filter that filters nothing counts as no filter.
            CurrentFilters = filter != null && filter.IsFiltering ? filter : null;
            UpdateList();
        }

        protected override List<PizzaRecipeBase> GetTargetRecipes()
        {
            var recipesManager = Game.Services.GetService<PizzaService>().RecipesManager;
            var knownDoughs = recipesManager.GetKnownDoughRecipes();
            var knownSauces = recipesManager.GetKnownSauceRecipes();
            var recipesConfiguration = Game.Configurations.Pizza.Recipes;

            return recipesConfiguration.GetRecipes(PizzaRecipeType.DoughRecipe).Where(r => knownDoughs.Contains(r.ID))
                .Concat(recipesConfiguration.GetRecipes(PizzaRecipeType.SauceRecipe).Where(r => knownSauces.Contains(r.ID)))
                .Where(PassesFilters)
                .ToList();
        }

        /// <summary>
        /// A set dough or sauce filter keeps only that recipe of its type; ingredient filters keep
        /// recipes that hold every chosen ingredient.
        /// </summary>
        private bool PassesFilters(PizzaRecipeBase recipe)
        {
            if (CurrentFilters == null)
            {
                return true;
            }

            if (recipe.RecipeType == PizzaRecipeType.DoughRecipe && CurrentFilters.DoughRecipe != null
                && recipe.ID != CurrentFilters.DoughRecipe.ID)
            {
                return false;
            }
            if (recipe.RecipeType == PizzaRecipeType.SauceRecipe && CurrentFilters.SauceRecipe != null
                && recipe.ID != CurrentFilters.SauceRecipe.ID)
            {
                return false;
            }
            if (CurrentFilters.IngredientIDs != null && CurrentFilters.IngredientIDs.Count > 0)
            {
                var ingredients = recipe.GetIngredients();
                return CurrentFilters.IngredientIDs.All(ingredients.ContainsKey);
            }
            return true;
        }
    }
}

/*
 * Sauce tab of the recipe list: takes the configured sauce recipes in their configured order and
 * keeps only those whose ID is in the player's known sauce recipes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Sauce Panel")]
    public class SauceRecipesTabView : RecipesListViewTab
    {
        protected override List<PizzaRecipeBase> GetTargetRecipes() => Game
            .Configurations
            .Pizza
            .Recipes
            .GetRecipes(PizzaRecipeType.SauceRecipe)
            .Where(recipe => Game
                .Services
                .GetService<PizzaService>()
                .RecipesManager
                .GetKnownSauceRecipes()
                .Contains(recipe.ID))
            .ToList();
    }
}

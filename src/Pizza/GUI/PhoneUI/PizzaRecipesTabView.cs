using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Dough Panel")]
    public class PizzaRecipesTabView : RecipesListViewTab
    {
        /// <summary>
        /// Dough recipes from configuration, kept only when their ID is among the known dough
        /// recipes, in configuration order.
        /// </summary>
        protected override List<PizzaRecipeBase> GetTargetRecipes() => Game
            .Configurations
            .Pizza
            .Recipes
            .GetRecipes(PizzaRecipeType.DoughRecipe)
            .Where(recipe => Game
                .Services
                .GetService<PizzaService>()
                .RecipesManager
                .GetKnownDoughRecipes()
                .Contains(recipe.ID))
            .ToList();
    }
}

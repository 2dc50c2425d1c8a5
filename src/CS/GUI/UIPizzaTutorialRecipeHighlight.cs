/*
 * Turns on a tutorial highlight for a recipe list entry when a current recipe request matches both
 * the displayed recipe's ID and its kind.
 */
using UnityEngine;
using Pizza.GUI.PhoneUI;
using LanleTix;
using Pizza;

namespace CS.GUI
{
    public class UIPizzaTutorialRecipeHighlight : UITutorialHighlightBase
    {
        [SerializeField]
        private RecipesListElement targetRecipeListElement;

        protected override void TryHighlight()
        {
            if (TemporalSingleton<UITutorialHighlightController>.Me == null)
            {
                SetHighlightObjectState(false);
                return;
            }

            foreach (UIPizzaTutorialRecipeHighlightData request in TemporalSingleton<UITutorialHighlightController>.Me.GetAllHighlightRequests<UIPizzaTutorialRecipeHighlightData>())
            {
                if (IsHighlightDataCorrect(request))
                {
                    SetHighlightObjectState(true);
                    return;
                }
            }
        }

        /// <summary>
        /// A match needs equal IDs and a recipe kind that the request allows. For example, a
        /// request with ID 3 that allows only dough skips a sauce recipe with ID 3. Recipes that
        /// are neither dough nor sauce never match.
        /// </summary>
        private bool IsHighlightDataCorrect(UIPizzaTutorialRecipeHighlightData data)
        {
            if (targetRecipeListElement.DisplayedRecipe.ID != data.RecipeID)
            {
                return false;
            }

            if (targetRecipeListElement.DisplayedRecipe is PizzaDoughRecipe && data.AllowDoughRecipe)
            {
                return true;
            }
            else if (targetRecipeListElement.DisplayedRecipe is PizzaSauceRecipe && data.AllowSauceRecipe)
            {
                return true;
            }

            return false;
        }
    }
}

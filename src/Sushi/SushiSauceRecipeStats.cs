/*
 * Sauce recipe stats built on the pizza component base. A recipe id of -1 marks a bad sauce, the
 * weight is the sum of the ingredient amounts, and the colour is always white and cannot be
 * changed.
 */
using System.Linq;
using Pizza;
using UnityEngine;

namespace Sushi
{
    public class SushiSauceRecipeStats :  PizzaComponentStatsBase
    {
        public bool IsBad => recipeID == -1;
        /// <summary>
        /// With no ingredients the weight is 0.
        /// </summary>
        public float Weight => ingredients.Sum(ingredient => ingredient.Value);

        public SushiSauceRecipeStats(System.Collections.Generic.Dictionary<int, float> inputIngredients,int recipeID) : base(inputIngredients, recipeID, false)
        {
        }

        public override bool CanChangeColor()
        {
            return false;
        }

        public override Color GetColor()
        {
            return Color.white;
        }
    }
}

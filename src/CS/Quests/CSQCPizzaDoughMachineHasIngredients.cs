/*
 * Reports one ingredient quest per required product in the pizza dough machine, with no completion
 * logic of its own. The products come either from the serialized requiredProductsCollection or,
 * when useIngredientsFromRecipe is set, from the base ingredient quantities of dough recipe
 * recipeID. Each entry goes to QuestsPanel with the same acceptableErrorMargin.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDoughMachineHasIngredients : CSQuestCondition
    {
        /// <summary>
        /// Serialized entry for one required ingredient: its ID, a whole-number quantity and a
        /// localization key passed through unchanged.
        /// </summary>
        [System.Serializable]
        private class ProductData
        {
            [UnityEngine.SerializeField]
            private int productID;
            [UnityEngine.SerializeField]
            private int productQuantity;
            [UnityEngine.SerializeField]
            private string customLocalizationKey;

            public int ProductID => productID;
            public int ProductQuantity => productQuantity;
            public string CustomLocalizationKey => customLocalizationKey;
        }

        [UnityEngine.SerializeField]
        private bool useIngredientsFromRecipe;

        /// <summary>
        /// Read only when useIngredientsFromRecipe is true, and looked up as a DoughRecipe.
        /// </summary>
        [UnityEngine.SerializeField]
        private int recipeID;

        /// <summary>
        /// Passed unchanged to every reported ingredient quest.
        /// </summary>
        [UnityEngine.SerializeField]
        private float acceptableErrorMargin = 0.01f;

        [UnityEngine.SerializeField]
        private List<ProductData> requiredProductsCollection;

        public override void Apply()
        {
            base.Apply();

            if (useIngredientsFromRecipe == false)
            {
                // An empty collection reports no quests.
                foreach (var productData in requiredProductsCollection)
                {
                    createdQuests.Add(QuestsPanel.Me.ReportQuestIngredientsInPizzaDoughMachine(TargetStep, productData.ProductID, productData.ProductQuantity, acceptableErrorMargin, productData.CustomLocalizationKey));
                }
            }
            else
            {
                Dictionary<int, float> ingredientsQuantities = Game.Configurations.Pizza.Recipes.GetRecipe(recipeID, PizzaRecipeType.DoughRecipe).GetBaseIngredientQuantities();

                foreach (var ingredientQuantity in ingredientsQuantities)
                {
                    // Recipe quantities are floats that the cast truncates toward zero, so 250.7
                    // becomes 250. No per-ingredient localization key is available on this path.
                    createdQuests.Add(QuestsPanel.Me.ReportQuestIngredientsInPizzaDoughMachine(TargetStep, ingredientQuantity.Key, (int)ingredientQuantity.Value, acceptableErrorMargin, string.Empty));
                }
            }
        }
    }
}

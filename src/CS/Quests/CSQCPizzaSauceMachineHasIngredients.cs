/*
 * Posts one sauce-machine ingredient quest per required product and adds no finish check of its
 * own. The ingredients come either from a sauce recipe's base quantities or from the inspector
 * list.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCPizzaSauceMachineHasIngredients : CSQuestCondition
    {
		/// <summary>
		/// One inspector entry: a product ID, the quantity needed and an optional localization key
		/// that is passed to the quest panel unchanged.
		/// </summary>
		[System.Serializable]
		private class ProductData
		{
			[SerializeField] private int productID = 0;
			[SerializeField] private int productQuantity = 0;
			[SerializeField] private string customLocalizationKey = default;

			public int ProductID { get { return productID; } }
			public int ProductQuantity { get { return productQuantity; } }
			public string CustomLocalizationKey { get { return customLocalizationKey; } }
		}

		[SerializeField] private bool useIngredientsFromRecipe = false;
		[SerializeField] private int recipeID = 0;
		[SerializeField] private List<ProductData> requiredProductsCollection = default;

		public override void Apply()
        {
			base.Apply();

			if (useIngredientsFromRecipe == true)
			{
				// Recipe quantities are floats and are truncated when reported, so 2.7 becomes 2.
				// Recipe-based entries pass an empty custom localization key.
				Dictionary<int, float> currentIngredients = Game.Configurations.Pizza.Recipes.GetRecipe(recipeID, PizzaRecipeType.SauceRecipe).GetBaseIngredientQuantities();
				foreach (KeyValuePair<int, float> kvp in currentIngredients)
				{
					createdQuests.Add(QuestsPanel.Me.ReportQuestIngredientsInPizzaSauceMachine(TargetStep, kvp.Key, (int)kvp.Value, string.Empty));
				}
			}
			else
			{
				foreach(ProductData data in requiredProductsCollection)
				{
					createdQuests.Add(QuestsPanel.Me.ReportQuestIngredientsInPizzaSauceMachine(TargetStep, data.ProductID, data.ProductQuantity, data.CustomLocalizationKey));
				}
			}
        }
	}
}

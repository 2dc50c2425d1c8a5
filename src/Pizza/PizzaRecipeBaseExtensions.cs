/*
 * Helpers behind PizzaRecipeBase evaluation: they split a mix into key and secondary quantity sums
 * and turn each recipe ingredient's deviation from its wanted share into a weighted error,
 * building a readable log along the way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pizza
{
	public static class PizzaRecipeBaseExtensions
	{
		private static float CalculateIngredientWeightedErrorValue(float ingredientQuantity, float ingredientGroupQuantitySum,
			RecipeIngredientWithError ingredientData, out string errorLog)
		{
			float ingredientPercentage = ingredientQuantity / ingredientGroupQuantitySum;
			// Only the deviation beyond the ingredient's own error value counts, and it is then
			// multiplied by the ingredient's weight. For example, wanted 0.5, actual 0.6, error
			// value 0.05 and weight 2 give (0.1 - 0.05) * 2 = 0.1.
			float weightedError = Mathf.Max(Mathf.Abs(ingredientData.IngredientRequirement - ingredientPercentage) - ingredientData.IngredientErrorValue , 0);

			float weightedValue = weightedError * ingredientData.IngriedientErrorWeight;
			
			errorLog = $"Quantity: {ingredientQuantity} | error weighted value: {weightedValue} | ";
			errorLog += $"%: {ingredientPercentage} | Wanted %: {ingredientData.IngredientRequirement} | ";
			errorLog += $"error margin: {ingredientData.IngredientErrorValue} | exceeded: {weightedError} | ";
			
			return weightedValue;
		}

		public static float CalculateIngredientsGroupWeightedErrorValueSum(Dictionary<int,float> ingredientsCollection, List<RecipeIngredientWithError> recipeIngredientsList,
			float recipeIngredientsSum, out string debugLog)
		{
			debugLog = "";
			float weightedSum = 0;
			foreach (RecipeIngredientWithError ingredientData in recipeIngredientsList)
			{
				int ingredientKey = ingredientData.IngredientKey;
				float ingredientQuantity = 0;

				// A recipe ingredient absent from the mix counts as quantity zero, so it still
				// adds error.
				if (ingredientsCollection.TryGetValue(ingredientKey, out float quantity))
				{
					ingredientQuantity = quantity;
				}

				weightedSum +=
					CalculateIngredientWeightedErrorValue(ingredientQuantity, recipeIngredientsSum, ingredientData, out string errorLog);
				debugLog += Localization.Get("product_" + ingredientKey) + " | " + errorLog + "\n";
			}

			return weightedSum;
		}

		public static void GetIngredientsSumByGroup(PizzaRecipeBase pizzaRecipe, Dictionary<int,float> ingredientsCollection,
			out float keyIngredientsQuantity, out float secondaryIngredientsQuantity)
		{
			keyIngredientsQuantity = 0;
			secondaryIngredientsQuantity = 0;

			// Every entry not in the key list, including ids the recipe does not use at all, is
			// added to the secondary sum.
			foreach (KeyValuePair<int,float> ingredient in ingredientsCollection)
			{
				if (pizzaRecipe.IsKeyIngredient(ingredient.Key))
				{
					keyIngredientsQuantity += ingredient.Value;
				}
				else
				{
					secondaryIngredientsQuantity += ingredient.Value;
				}
			}
		}
	}
}

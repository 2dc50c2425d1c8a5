/*
 * Static helpers that match a supplied id-to-quantity map against composition definitions.
 * IdentifyComposition walks the definitions in order and returns the first one whose
 * EvaluateWithIngredients passes. That evaluation relies on GetIngredientsSumByGroup to split the
 * supplied quantities into key and secondary totals, and on
 * CalculateIngredientsGroupWeightedErrorValueSum to score each group's ingredients against those
 * totals. Alternative ids add their quantities to the ingredient they stand in for.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public static class IngredientCompositionHelpers
    {
        /// <summary>
        /// Returns null when no definition matches. The evaluation log is built but not passed on
        /// to the caller.
        /// </summary>
        public static IngredientCompositionDefinition IdentifyComposition(IEnumerable<IngredientCompositionDefinition> definitions, IReadOnlyDictionary<int, float> ingredientsWithQuantity)
        {
            if (IdentifyIngredientsComposition(ingredientsWithQuantity, definitions, out IngredientCompositionDefinition recipe, out string identificationDebugMessage))
            {
                return recipe;
            }
            else
            {
                return null;
            }
        }

        private static bool IdentifyIngredientsComposition(IReadOnlyDictionary<int, float> ingredients, IEnumerable<IngredientCompositionDefinition> definitions, out IngredientCompositionDefinition matchingDefinition, out string evaluationLog)
        {
            evaluationLog = "";
            matchingDefinition = null;
            // Enumeration order decides the result: the first passing definition is returned, and
            // later ones are not evaluated.
            foreach (IngredientCompositionDefinition definition in definitions)
            {
                evaluationLog += "Comparing with composition: " + definition.ID + "\n";
                if (definition.EvaluateWithIngredients(ingredients, out string definitionEvaluationLog))
                {
                    matchingDefinition = definition;
                    evaluationLog += definitionEvaluationLog + "\n\n";
                    return true;
                }
                evaluationLog += definitionEvaluationLog + "\n\n";
            }

            return false;
        }

        /// <summary>
        /// Scores one ingredient against its group. The share is its quantity over the group sum,
        /// the error is the distance from the required share beyond the tolerance, and that error
        /// is multiplied by the weight.
        /// </summary>
        private static float CalculateIngredientWeightedErrorValue(float ingredientQuantity, float ingredientGroupQuantitySum, IngredientCompositionData ingredientData, out string errorLog)
        {
            float ingredientQuantityPercentage = ingredientQuantity / ingredientGroupQuantitySum;
            // Example: 30 of a group summing to 100 gives 0.3. With a requirement of 0.5 and a
            // tolerance of 0.1, the excess is 0.2 − 0.1 = 0.1; a weight of 2 then gives 0.2.
            // Within tolerance, the result is 0.
            float errorMarginValue = Mathf.Max(Mathf.Abs(ingredientData.IngredientRequirement - ingredientQuantityPercentage) - ingredientData.IngredientErrorValue, 0);
            float errorWeightedValue = errorMarginValue * ingredientData.IngriedientErrorWeight;
            errorLog = $"Quantity: {ingredientQuantity} | error weighted value: {errorWeightedValue} | ";
            errorLog += $"%: {ingredientQuantityPercentage} | Wanted %: {ingredientData.IngredientRequirement} | ";
            errorLog += $"error margin: {ingredientData.IngredientErrorValue} | exceeded: {errorMarginValue} | ";
            return errorWeightedValue;
        }

        /// <summary>
        /// Sums the weighted errors for every ingredient in one recipe group. A required ingredient
        /// that is absent from the collection counts as quantity 0, so it contributes its full
        /// requirement minus tolerance.
        /// </summary>
        public static float CalculateIngredientsGroupWeightedErrorValueSum(IReadOnlyDictionary<int, float> ingredientsCollection, List<IngredientCompositionData> recipeIngredientsList, float recipeIngredientsSum, out string debugLog)
        {
            debugLog = "";
            float totalRecipeIngredientsErrorValue = 0;
            foreach (IngredientCompositionData ingredientData in recipeIngredientsList)
            {
                int ingredientId = ingredientData.IngredientId;
                float potentialFullIngredientQuantity = 0.0f;

                if (ingredientsCollection.TryGetValue(ingredientId, out float quantity))
                {
                    potentialFullIngredientQuantity += quantity;
                }
                // The quantities of all alternatives present are added to the main ingredient's
                // quantity before scoring, so a substitute fills the same requirement.
                foreach (int alternativeId in ingredientData.AlternativeIngredientIds)
                {
                    if (ingredientsCollection.TryGetValue(alternativeId, out float alternativeQuantity))
                    {
                        potentialFullIngredientQuantity += alternativeQuantity;
                    }
                }
                totalRecipeIngredientsErrorValue += CalculateIngredientWeightedErrorValue(potentialFullIngredientQuantity, recipeIngredientsSum, ingredientData, out string ingredientIdentificationLog);
                // The log line is prefixed with the localized product name for this id.
                debugLog += Localization.Get("product_" + ingredientId) + " | " + ingredientIdentificationLog + "\n";
            }
            return totalRecipeIngredientsErrorValue;
        }

        /// <summary>
        /// Each supplied entry lands in exactly one of the two sums. Ingredients not listed in the
        /// definition at all count toward the secondary total, which affects the secondary mass
        /// share.
        /// </summary>
        public static void GetIngredientsSumByGroup(IngredientCompositionDefinition compositionDefinition, IReadOnlyDictionary<int, float> ingredientsCollection, out float keyIngredientsQuantity, out float secondaryIngredientsQuantity)
        {
            keyIngredientsQuantity = 0;
            secondaryIngredientsQuantity = 0;
            foreach (KeyValuePair<int, float> ingredient in ingredientsCollection)
            {
                if (compositionDefinition.IsKeyIngredient(ingredient.Key) || compositionDefinition.IsAlternativeForKeyIngredient(ingredient.Key))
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

/*
 * Defines a composition recipe as two groups of ingredients, key and secondary, plus a target
 * share of total mass for the secondary group. EvaluateWithIngredients judges a supplied
 * id-to-quantity map in two stages. First, every listed ingredient's share within its own group is
 * compared with its requirement, and the weighted excesses are summed against marginOfError. Only
 * if that passes is the secondary group's share of the whole mass compared with its target. The
 * group sums and per-ingredient errors come from IngredientCompositionHelpers, which calls back
 * into IsKeyIngredient and IsAlternativeForKeyIngredient to sort the supplied ingredients.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    [System.Serializable]
    public class IngredientCompositionTargetData
    {
        public float IngredientsTargetMass => ingredientsTargetMass;
        public float IngredientsTargetMassMarginError => ingredientsTargetMassMarginError;

        /// <summary>
        /// Target share of the whole mixture that the secondary group should reach, as a fraction;
        /// GetIngredients also treats one minus this value as the key group's share.
        /// </summary>
        [SerializeField] private float ingredientsTargetMass;
        [SerializeField] private float ingredientsTargetMassMarginError;

        public IngredientCompositionTargetData()
        {
        }
        public IngredientCompositionTargetData(float targetMass)
        {
            ingredientsTargetMass = targetMass;
        }
    }
    [CreateAssetMenu(fileName = "IngredientCompositionDefinition", menuName = "Sushi/Ingredient Composition")]
    public class IngredientCompositionDefinition : ScriptableObject
    {
        public int ID { get => id; }
        public IReadOnlyList<IngredientCompositionData> KeyIngredients { get => keyIngredients; }
        [SerializeField] protected int id;
        /// <summary>
        /// IngredientRequirement values here are shares within the key group, not of the whole
        /// mixture.
        /// </summary>
        [SerializeField] protected List<IngredientCompositionData> keyIngredients = new List<IngredientCompositionData>();
        [SerializeField] protected List<IngredientCompositionData> secondaryIngredients = new List<IngredientCompositionData>();
        [SerializeField] protected IngredientCompositionTargetData secondaryIngredientsTargetData;

        /// <summary>
        /// Upper bound for the sum of weighted per-ingredient errors across both groups.
        /// </summary>
        [SerializeField] protected float marginOfError;

        /// <summary>
        /// Returns each ingredient's share of the whole mixture. For example, a secondary target of
        /// 0.3 leaves 0.7 for the key group, so a key ingredient requiring 0.5 maps to 0.35 and a
        /// secondary one requiring 0.4 maps to 0.12.
        /// </summary>
        public Dictionary<int, float> GetIngredients()
        {
            float secondaryMass = secondaryIngredientsTargetData.IngredientsTargetMass;
            float keyMass = 1f - secondaryMass;

            Dictionary<int, float> ingredients = new Dictionary<int, float>();

            foreach (IngredientCompositionData keyIngredient in keyIngredients)
            {
                // TryAdd keeps the first entry for a repeated id, so a key ingredient wins over a
                // secondary entry with the same id.
                ingredients.TryAdd(keyIngredient.IngredientId, keyIngredient.IngredientRequirement * keyMass);
            }

            foreach (IngredientCompositionData secondaryIngredient in secondaryIngredients)
            {
                ingredients.TryAdd(secondaryIngredient.IngredientId, secondaryIngredient.IngredientRequirement * secondaryMass);
            }

            return ingredients;
        }

        /// <summary>
        /// Collects the base quantity of each listed ingredient. With repeated ids, the first entry
        /// wins, and key ingredients come first; SushiRecipe expands this map into plain
        /// ingredients.
        /// </summary>
        public Dictionary<int, float> GetBaseIngredientQuantities()
        {
            Dictionary<int, float> ingredientBaseQuantities = new();

            foreach (var keyIngredient in keyIngredients)
            {
                ingredientBaseQuantities.TryAdd(keyIngredient.IngredientId, keyIngredient.IngredientBaseQuantity);
            }

            foreach (var secondaryIngredient in secondaryIngredients)
            {
                ingredientBaseQuantities.TryAdd(secondaryIngredient.IngredientId, secondaryIngredient.IngredientBaseQuantity);
            }

            return ingredientBaseQuantities;
        }

        public bool EvaluateWithIngredients(IReadOnlyDictionary<int, float> ingredientsCollection, out string evaluationLog)
        {
            // Quantities of key ingredients and their alternatives go to the key sum; every other
            // supplied id, listed or not, goes to the secondary sum.
            IngredientCompositionHelpers.GetIngredientsSumByGroup(this, ingredientsCollection, out float keyIngredientsQuantitySum, out float secondaryIngredientsQuantitySum);

            bool keyIngredientsEvaluationPassed = false;
            bool secondaryIngredientsEvaluationPassed = false;

            evaluationLog = "Key ingredients quantity sum: " + keyIngredientsQuantitySum + "\n";
            evaluationLog += "Secondary ingredients quantity sum: " + secondaryIngredientsQuantitySum + "\n";

            // Each group's percentages are measured against that group's own sum, so this stage
            // checks the proportions inside each group, not the overall mass split.
            keyIngredientsEvaluationPassed = MarginOfErrorIsHigher(ingredientsCollection, keyIngredientsQuantitySum, secondaryIngredientsQuantitySum, out string ingredientsErrorValueLog);
            evaluationLog += ingredientsErrorValueLog;

            // The mass check runs only after the ingredient check passes; otherwise it stays false
            // and is reported as Failed.
            if (keyIngredientsEvaluationPassed)
            {
                secondaryIngredientsEvaluationPassed = SecondaryIngredientTargetMassMarginOfErrorIsHigher(keyIngredientsQuantitySum, secondaryIngredientsQuantitySum, out string evaluationMessage);
                evaluationLog += "\n" + evaluationMessage;
            }

            evaluationLog += "Ingredients check: " + (keyIngredientsEvaluationPassed ? "Passed" : "Failed")
                           + " | Mass check: " + (secondaryIngredientsEvaluationPassed ? "Passed" : "Failed");

            return keyIngredientsEvaluationPassed && secondaryIngredientsEvaluationPassed;
        }

        /// <summary>
        /// Adds the weighted error of both groups and passes when the total is at most
        /// marginOfError. The key group's log starts the out string, and the secondary group's log
        /// and the totals are appended to it.
        /// </summary>
        private bool MarginOfErrorIsHigher(IReadOnlyDictionary<int, float> ingredientsCollection, float keyIngredientsQuantitySum, float secondaryIngredientsQuantitySum, out string log)
        {
            float totalIngredientsErrorValue = 0;
            totalIngredientsErrorValue += IngredientCompositionHelpers.CalculateIngredientsGroupWeightedErrorValueSum(ingredientsCollection, keyIngredients, keyIngredientsQuantitySum, out log);
            totalIngredientsErrorValue += IngredientCompositionHelpers.CalculateIngredientsGroupWeightedErrorValueSum(ingredientsCollection, secondaryIngredients, secondaryIngredientsQuantitySum, out string groupLog);
            log += groupLog;
            log += $"Total ingredients error: {totalIngredientsErrorValue} | margin error: {marginOfError}\n";

            return totalIngredientsErrorValue <= marginOfError;
        }

        private bool SecondaryIngredientTargetMassMarginOfErrorIsHigher(float keyIngredientsQuantitySum, float secondaryIngredientsQuantitySum, out string debugLog)
        {
            debugLog = "";

            float totalIngredientsQuantity = keyIngredientsQuantitySum + secondaryIngredientsQuantitySum;
            float currentSecondaryIngredientsMassPercentage = secondaryIngredientsQuantitySum / totalIngredientsQuantity;
            // The deviation from the target share, minus the allowed margin and floored at zero.
            float errorMarginValue = Mathf.Max(Mathf.Abs(secondaryIngredientsTargetData.IngredientsTargetMass - currentSecondaryIngredientsMassPercentage) - secondaryIngredientsTargetData.IngredientsTargetMassMarginError, 0);
            debugLog += $"Secondary mass %: {currentSecondaryIngredientsMassPercentage} | wanted %: {secondaryIngredientsTargetData.IngredientsTargetMass}\n";
            debugLog += $"Error weighted value: {errorMarginValue} | margin: {secondaryIngredientsTargetData.IngredientsTargetMassMarginError}\n";
            // The NaN test is needed because Mathf.Max returns 0 when its first argument is NaN.
            // If both sums are 0, the share is 0/0 and the error value alone would pass.
            return !float.IsNaN(currentSecondaryIngredientsMassPercentage) && errorMarginValue <= secondaryIngredientsTargetData.IngredientsTargetMassMarginError;
        }

        public bool IsKeyIngredient(int ingredientId)
        {
            return keyIngredients.Any(ingredientData => ingredientData.IngredientId == ingredientId);
        }

        /// <summary>
        /// Checks the alternative ids of every key ingredient. A match here puts the ingredient's
        /// quantity into the key group sum, even though it is not itself listed.
        /// </summary>
        public bool IsAlternativeForKeyIngredient(int ingredientId)
        {
            foreach (IngredientCompositionData keyIngredient in keyIngredients)
            {
                if (keyIngredient.AlternativeIngredientIds.Any(x => x == ingredientId))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Serializable entry for one ingredient in a composition. It holds the ingredient id, the
 * alternative ids whose quantities count toward it, the share it should have within its group, the
 * tolerance before error accrues, the weight applied to any excess, and a base quantity used when
 * a recipe is expanded into ingredients.
 */
using UnityEngine;

namespace Sushi
{
    [System.Serializable]
    public class IngredientCompositionData
    {
        public int IngredientId { get => ingredientId; }
        public int[] AlternativeIngredientIds { get => alternativeIngredientIds; }
        public float IngredientRequirement { get => ingredientRequirement; }
        public float IngredientErrorValue { get => ingredientErrorValue; }
        public float IngriedientErrorWeight { get => ingriedientErrorWeight; }
        public float IngredientBaseQuantity { get => ingredientBaseQuantity; }

        [SerializeField] private int ingredientId;
        [SerializeField] private int[] alternativeIngredientIds;
        [SerializeField] private float ingredientRequirement;
        [SerializeField] private float ingredientErrorValue;
        [SerializeField] private float ingriedientErrorWeight;
        [SerializeField] private float ingredientBaseQuantity;

        public IngredientCompositionData()
        {
        }

        /// <summary>
        /// Sets only the id and requirement. Tolerance, weight and base quantity stay 0, and the
        /// alternatives array keeps its default unless serialization fills it.
        /// </summary>
        public IngredientCompositionData(int id, float percentage)
        {
            ingredientId = id;
            ingredientRequirement = percentage;
        }
    }
}

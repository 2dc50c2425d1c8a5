/*
 * Serializable, inspector-edited data for recipes: a per-ingredient requirement with error value,
 * weight and base quantity, and an overall target mass with its margin. Values are read through
 * getter-only properties, so outside the constructors only Unity serialization sets them.
 */
using System;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class RecipeIngredientWithError
    {
        [SerializeField] private int ingredientKey;
        [SerializeField] private float ingredientRequirement;
        [SerializeField] private float ingredientErrorValue;
        [SerializeField] private float ingriedientErrorWeight;
        [SerializeField] private float ingredientBaseQuantity;

        public int IngredientKey => ingredientKey;
        public float IngredientRequirement => ingredientRequirement;
        public float IngredientErrorValue => ingredientErrorValue;
        public float IngriedientErrorWeight => ingriedientErrorWeight;
        public float IngredientBaseQuantity => ingredientBaseQuantity;

        public RecipeIngredientWithError()
        {
        }

        /// <summary>
        /// Sets only the key and requirement; error value, error weight and base quantity stay at
        /// 0.
        /// </summary>
        public RecipeIngredientWithError(int key, float percentage)
        {
            ingredientKey = key;
            ingredientRequirement = percentage;
        }
    }
    
    [Serializable]
    public class RecipeIngredientsTargetData
    {
        [SerializeField] private float ingredientsTargetMass;
        [SerializeField] private float ingredientsTargetMassMarginError;
        
        public float IngredientsTargetMass => ingredientsTargetMass;
        public float IngredientsTargetMassMarginError => ingredientsTargetMassMarginError;

        public RecipeIngredientsTargetData()
        {
        }

        /// <summary>
        /// The margin error stays at 0 when this constructor is used.
        /// </summary>
        public RecipeIngredientsTargetData(float targetMass)
        {
            ingredientsTargetMass = targetMass;
        }
    }
}

/*
 * One recipe rule for a dough: the ingredient ID, its required share of total volume in percent,
 * and the allowed deviation, both limited to 0–100 in the Inspector.
 */
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class DoughIngredientData
    {
        [SerializeField] private int ingredientID;
        [SerializeField][Range(0, 100)] private float ingredientPercentageRequirement;
        [SerializeField][Range(0, 100)] private float ingredientPercentageMargin;

        public int IngredientID => ingredientID;
        public float IngredientPercentageRequirement => ingredientPercentageRequirement;
        public float IngredientPercentageMargin => ingredientPercentageMargin;
    }
}

/*
 * Describes a named dough recipe: percentage requirements per ingredient, a margin for each, and a
 * total allowed overshoot. IngredientsAreValid judges a measured mixture against the recipe.
 * GetDoughProductsBakingStats and GetDoughHashtags turn the recipe into baking stats for a given
 * portion. HomeMadeTemplate builds an empty definition with ID -1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class DoughDefinition
    {
        [SerializeField] private string doughName;
        [SerializeField] private int _ID;
        [SerializeField] private DoughType doughType;
        [SerializeField] private List<DoughIngredientData> doughIngredients;
        /// <summary>
        /// Limit for the summed percentage points that fall outside the per-ingredient margins,
        /// checked in IngredientsAreValid.
        /// </summary>
        [SerializeField] private float totalOverMarginDivergence;
        
        public int ID => _ID;
        public string DoughName => doughName;
        public DoughType DoughType => doughType;
        private List<DoughIngredientData> DoughIngredients => doughIngredients;
        
        public void SetName(string newName)
        {
            doughName = newName;
        }
        
        public bool IngredientsAreValid(IReadOnlyDictionary<int, float> ingredientsVolumes)
        {
            float ingredientsVolumesSum = 0;
            float ingredientsOutOfMarginVolume = 0;

            foreach (KeyValuePair<int, float> ingredient in ingredientsVolumes)
                ingredientsVolumesSum += ingredient.Value;

            // Only ingredients present in the mixture are checked; a recipe ingredient that is
            // missing adds nothing.
            foreach (KeyValuePair<int, float> ingredient in ingredientsVolumes)
            {
                DoughIngredientData requiredIngredient = FindIngredientData(ingredient.Key);
                // Usage is each ingredient's share of the total measured volume, in percent.
                float ingredientPercentageUsage = ingredient.Value / ingredientsVolumesSum * 100f;
                if (requiredIngredient == null)
                {
                    // An ingredient the recipe does not list counts its whole share as out of
                    // margin.
                    ingredientsOutOfMarginVolume += ingredientPercentageUsage;
                    continue;
                }

                float percentageUsageDivergance = Mathf.Abs(requiredIngredient.IngredientPercentageRequirement - ingredientPercentageUsage);
                // Only the excess beyond the margin counts. With volumes A 60 and B 40, A
                // requiring 50 with margin 5 adds 5, and an unlisted B adds 40, so 45 is compared
                // with totalOverMarginDivergence.
                if (percentageUsageDivergance > requiredIngredient.IngredientPercentageMargin)
                    ingredientsOutOfMarginVolume += percentageUsageDivergance - requiredIngredient.IngredientPercentageMargin;
            }

            return ingredientsOutOfMarginVolume <= totalOverMarginDivergence;
        }
        
        public List<BakingProductStats> GetDoughProductsBakingStats(float portion = 1)
        {
            List<BakingProductStats> productStats = new List<BakingProductStats>();
            // A recipe without ingredients yields an empty list.
            if (DoughIngredients.Count == 0)
                return new List<BakingProductStats>();

            foreach (DoughIngredientData doughIngredient in DoughIngredients)
            {
                BakingProductStats bakingStats = BakingProductStats.GetBakingProductStats(doughIngredient.IngredientID);
                if (bakingStats != null)
                {
                    // The percentage requirement times the portion, divided by the
                    // weight-to-volume multiplier times the weight; for example, 50 × 1 / (1 × 2)
                    // = 25. Ingredients without baking stats are skipped.
                    float neededQuantity = doughIngredient.IngredientPercentageRequirement * portion / (bakingStats.WeightToVolumeMultiplier * bakingStats.Weight);
                    productStats.Add(BakingProductStats.BakingProductStatsPortion(bakingStats, neededQuantity));
                }
            }

            return productStats;
        }

        public static DoughDefinition HomeMadeTemplate()
        {
            return new DoughDefinition()
            {
                _ID = -1,
                doughType = DoughType.Unknown,
                doughName = "Homemade",
                doughIngredients = new List<DoughIngredientData>()
            };
        }
        
        private DoughIngredientData FindIngredientData(int ingredientID) => DoughIngredients.Find(doughIngredientData => doughIngredientData.IngredientID == ingredientID);
        /// <summary>
        /// Hashtags are computed from the portioned baking stats, so they change along with
        /// GetDoughProductsBakingStats.
        /// </summary>
        public Dictionary<string, float> GetDoughHashtags(float portion = 1) => DoughStats.CalculateHashtags(GetDoughProductsBakingStats(portion));
        public List<int> GetDoughIngredientsIds() => DoughIngredients.Select(elem => elem.IngredientID).ToList();
    }
}

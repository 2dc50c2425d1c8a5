/*
 * Holds the scoring result of one checkout dish. Failed and IsRecipeRadiationCorrect are worked
 * out on each read; the latter recomputes the recipe's radiation every time.
 */
using System.Collections.Generic;
using Recipes;
using Recipes.Scoring;

namespace Shelter
{
    public class ShelterCheckoutDishScore
    {
        public List<int> UsedProducts { get; } = new List<int>();
        public RecipeMistakesData mistakes;
        public float QualityScore { get; set; } = 0.0f;
        public int Stars { get; set; } = 0;
        /// <summary>
        /// Zero stars counts as a failed dish.
        /// </summary>
        public bool Failed => Stars == 0;
        public Recipe Recipe { get; set; }
        public List<ComponentDetailedScore> componentScores;
        public int Radiation { get; set; }
        public bool IsRecipeRadiationCorrect => RadiationCalculator.Calculate(this.Recipe) == Radiation;
        public int ContainerId { get; set; }
    }
}

/*
 * Stores the lasting record of one scored recipe. GetRecipeHistory fills it from RecipeScoreData,
 * copying the scalar results and keeping only the basic data of each component score.
 */
using System;
using System.Collections.Generic;

namespace Recipes
{
    [Serializable]
    public class RecipeHistory
    {
        public int ID;
        
        public int stars;
        public int dayNum;
        public int fameDelta;
        public int expDelta;
        public float time;
        public float dishIncome;
        public float tip;
        public float profit;
        public float finalScore;

        public float serveTime;


        public float QualityScore;
        public float QuantityPenalty;
        public float realizationScore;
        public List<Scoring.ComponentScoreData> dishComponentsScores;
        public bool failed;
        public bool refundNeeded;
        public bool scoredByCritic;
        public bool scoredByJuror;

        public RecipeHistory()
        {

        }

        /// <summary>
        /// Only the ID is taken from the recipe; every other result keeps its default.
        /// </summary>
        public RecipeHistory(Recipe r)
        {
            ID = r.ID;
        }
    }
}

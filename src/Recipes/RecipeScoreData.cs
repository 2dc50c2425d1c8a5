/*
 * Holds the full scoring result for one served recipe and applies its money and achievement
 * effects. Process pays the container cost, then adds either profit and tip or, for a refund, a
 * refund milestone and achievement event. GetRecipeHistory reduces the result to the stored
 * RecipeHistory form. RecipeMistakesData names the worst-scoring component in each category and
 * the unwanted product IDs.
 */
using System.Collections.Generic;
using System.Linq;
using LanleTix;
using WI;

namespace Recipes
{
    public class RecipeScoreData
    {
        public int ID;
        public int stars;
        public int dayNum;
        public int fameDelta;
        public int expDelta;
        public int containerCost;
        public float time;
        public float dishIncome;
        public float tip;
        public float profit;
        public float finalScore;
        public float serveTime;

        public float QualityScore;
        public float QuantityPenalty;
        public float realizationScore;
        public List<Scoring.ComponentDetailedScore> dishComponentsScores;
        public bool unhealthlyObject;
        public bool failed;
        public bool refundConditionsFulfilled;
        public bool refundNeeded;
        public bool scoredByCritic;
        public bool scoredByJuror;

        public RecipeMistakesData mistakes;

        public RecipeModifiers recipeModifiers;

        public RecipeScoreData()
        {

        }

        public RecipeScoreData(Recipe r)
        {
            ID = r.ID;
            recipeModifiers = r.recipeModifiers;
        }

        /// <summary>
        /// The container cost is applied in both cases. Outside a refund, the tip is paid on its
        /// own, and the rest of the profit is scaled by the cash-grant skill multiplier when that
        /// skill exists, then rounded to a whole number.
        /// </summary>
        public void Process(bool refund = false)
        {
            PlayerStats.Me.ChangeCash(containerCost, PlayerStats.CashType.CONTAINERS);

            if(!refund)
            {
         
                // Example: profit 50, tip 10 and multiplier 1.2 give (50 − 10) × 1.2 = 48 as
                // profit cash, plus 10 as tip.
                float cashToAdd = UnityEngine.Mathf.RoundToInt((profit - tip) * (SkillSystem.TryGetSkillStatic<BetterCashGrantsFromRecipes>(out var skill) ? skill.GetMultipler() : 1));

                PlayerStats.Me.ChangeCash(cashToAdd, PlayerStats.CashType.PROFIT);
                PlayerStats.Me.ChangeCash(tip, PlayerStats.CashType.TIP);
            }
            if (refund)
            {
                PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.Refund);
                Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.Refund, null);
            }
            else 
            {
                // The money achievement receives the whole profit rounded, tip included and
                // unscaled.
                Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.Money, UnityEngine.Mathf.RoundToInt(profit));
            }
        }
    }
    public static class RecipeScoreDataExtension
    {
        /// <summary>
        /// Leaves out containerCost, mistakes, modifiers and the unhealthy and refund-condition
        /// flags. dishComponentsScores must not be null, because Select would throw.
        /// </summary>
        public static RecipeHistory GetRecipeHistory(this RecipeScoreData data)
        {
            RecipeHistory history = new RecipeHistory()
            {
                ID = data.ID,
                stars = data.stars,
                dayNum = data.dayNum,
                fameDelta = data.fameDelta,
                expDelta = data.expDelta,
                time = data.time,
                dishIncome = data.dishIncome,
                tip = data.tip,
                profit = data.profit,
                finalScore = data.finalScore,
                serveTime = data.serveTime,
                QualityScore = data.QualityScore,
                QuantityPenalty = data.QuantityPenalty,
                realizationScore = data.realizationScore,
                dishComponentsScores = new List<Scoring.ComponentScoreData>(data.dishComponentsScores.Select(scores => scores.ComponentBasicData)),
                failed = data.failed,
                refundNeeded = data.refundNeeded,
                scoredByCritic = data.scoredByCritic,
                scoredByJuror = data.scoredByJuror
            };

  
            return history;
        }
    }

    public class RecipeMistakesData
    {
        public Scoring.ComponentDetailedScore worstTasteComponent;
        public Scoring.ComponentDetailedScore worstTechnicalComponent;
        public Scoring.ComponentDetailedScore worstTemperatureComponent;
        public int[] unwantedProductsIDs;
    }
}

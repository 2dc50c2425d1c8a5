/*
 * Scoring parameters for a served dish, grouped into nested serializable classes. Lookups turn a
 * recipe type into a weight and a final score into a customer rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class SushiDishEvaluationConfigurationData
    {
        /// <summary>
        /// These defaults apply to new instances, and serialized values override them.
        /// </summary>
        [SerializeField] private float scoreWithRecipeCategoryBaseValue = 100.0f;
        [SerializeField] private float scoreWithoutRecipeCategoryBaseValue = 80.0f;
        [SerializeField] private float dishEvaluationRejectionThermalThreshold;
        [SerializeField] private ScoreWeightsData scoreScoreWeights;
        [SerializeField] private ScoreTolerancesData scoreTolerances;
        [SerializeField] private ScorePenaltiesData scorePenalties;

        [SerializeField] private List<RecipeTypeWeightData> recipeTypeWeights;
        [SerializeField] private List<CustomerRatingRecord> customerRatingRecords;

        public float ScoreWithRecipeCategoryBaseValue => scoreWithRecipeCategoryBaseValue;
        public float ScoreWithoutRecipeCategoryBaseValue => scoreWithoutRecipeCategoryBaseValue;
        public float DishEvaluationRejectionThermalThreshold => dishEvaluationRejectionThermalThreshold;
        public ScoreWeightsData ScoreWeights => scoreScoreWeights;
        public ScoreTolerancesData ScoreTolerances => scoreTolerances;
        public ScorePenaltiesData ScorePenalties => scorePenalties;

        /// <summary>
        /// Takes the first entry with the matching type, so a duplicate type is ignored. If no
        /// entry matches, Find yields null and reading Weight throws, so every type that is queried
        /// needs an entry.
        /// </summary>
        public float GetRecipeTypeWeight(SushiRecipe.Type type)
        {
            return recipeTypeWeights.Find(x => x.RecipeType == type).Weight;
        }

        /// <summary>
        /// Adds up every entry, duplicates included, and gives 0 for an empty list. Example:
        /// weights 2 and 3 give 5.
        /// </summary>
        public float GetRecipeTypeWeightSum()
        {
            return recipeTypeWeights.Sum(x => x.Weight);
        }

        /// <summary>
        /// Walks every record and keeps the rating of the last one whose minimum the score reaches,
        /// so records must be in ascending order for the highest reached threshold to win. Example:
        /// with minimums 0, 50 and 80, a score of 65 ends on the 50 record. A score below every
        /// minimum, or an empty list, gives Bad.
        /// </summary>
        public DishRating GetCustomerRating(float score)
        {
            DishRating customerRating = DishRating.Bad;

            foreach (var evaluationThreshold in customerRatingRecords)
            {
                if (score >= evaluationThreshold.MinimumScore)
                {
                    customerRating = evaluationThreshold.Rating;
                }
            }

            return customerRating;
        }

        [Serializable]
        public class ScoreWeightsData
        {
            [SerializeField] private float thermalScoreWeight;
            [SerializeField] private float mistakesScoreWeight;
            [SerializeField] private float massScoreWeight;

            public float ThermalScoreWeight => thermalScoreWeight;
            public float MistakesScoreWeight => mistakesScoreWeight;
            public float MassScoreWeight => massScoreWeight;
            /// <summary>
            /// Example: weights of 2, 1 and 1 sum to 4.
            /// </summary>
            public float WeightsSum => thermalScoreWeight + mistakesScoreWeight + massScoreWeight;
        }

        /// <summary>
        /// Limits within which thermal, mass and mistake deviations are tolerated. Mass has both a
        /// percentage and an absolute tolerance, and mass and mistakes each have a point where the
        /// error becomes critical.
        /// </summary>
        [Serializable]
        public class ScoreTolerancesData
        {
            [SerializeField] private float thermalTolerance;
            [SerializeField] private float massPercentageTolerance;
            [SerializeField] private float massValueTolerance;
            [SerializeField] private float massPercentageDifferenceToCriticalError;
            [SerializeField] private int mistakesCountTolerance;
            [SerializeField] private int mistakesCountToCriticalError;
            [SerializeField] private float makiRiceSpreadRatioThreshold;

            public float ThermalTolerance => thermalTolerance;
            public float MassPercentageTolerance => massPercentageTolerance;
            public float MassValueTolerance => massValueTolerance;
            public float MassPercentageDifferenceToCriticalError => massPercentageDifferenceToCriticalError;
            public int MistakesCountTolerance => mistakesCountTolerance;
            public int MistakesCountToCriticalError => mistakesCountToCriticalError;
            public float MakiRiceSpreadRatioThreshold => makiRiceSpreadRatioThreshold;
        }

        /// <summary>
        /// Amounts deducted for thermal, mistake and mass errors, and for a critical error.
        /// </summary>
        [Serializable]
        public class ScorePenaltiesData
        {
            [SerializeField] private float thermalPenalty;
            [SerializeField] private float mistakePenalty;
            [SerializeField] private float massPenalty;
            [SerializeField] private float criticalErrorPenalty;

            public float ThermalPenalty => thermalPenalty;
            public float MistakePenalty => mistakePenalty;
            public float MassPenalty => massPenalty;
            public float CriticalErrorPenalty => criticalErrorPenalty;
        }

        /// <summary>
        /// One entry per recipe type, looked up by GetRecipeTypeWeight.
        /// </summary>
        [Serializable]
        public class RecipeTypeWeightData
        {
            [SerializeField] private SushiRecipe.Type recipeType;
            [SerializeField] private float weight;

            public SushiRecipe.Type RecipeType => recipeType;
            public float Weight => weight;
        }

        /// <summary>
        /// Rating threshold read by GetCustomerRating. A score at or above MinimumScore qualifies
        /// for Rating.
        /// </summary>
        [Serializable]
        public class CustomerRatingRecord
        {
            [SerializeField] private float minimumScore;
            [SerializeField] private DishRating rating;

            public float MinimumScore => minimumScore;
            public DishRating Rating => rating;
        }
    }
}

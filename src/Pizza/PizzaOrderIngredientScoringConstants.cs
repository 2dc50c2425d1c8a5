/*
 * Serializable scoring settings for how ingredients are placed on an order. They pick distribution
 * conditions by ingredient-type count, map a numeric value to a score through ascending
 * thresholds, and cap that score by the number of failed ingredients. The score pairs reuse
 * SerializablePair with an int or float key and an OrderSummaryData.ScoreType value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    [Serializable]
    public class PizzaOrderIngredientScoringConstants
    {
        [SerializeField] private float scoringCutAngle;
        [SerializeField] private List<PizzaIngredientScoreThreshold> scoringThresholds = new List<PizzaIngredientScoreThreshold>();
        [SerializeField] private List<PizzaFailedIngredientsScoreCap> failedIngredientsScoreCap = new List<PizzaFailedIngredientsScoreCap>();
        [SerializeField] private List<PizzaDistributionSuccessConditions> pizzaDistributionSuccessConditionsByIngredientsCount
            = new List<PizzaDistributionSuccessConditions>();

        /// <summary>
        /// Entries are scanned in list order, and the first whose MaxNumberOfIngredients is at
        /// least the count wins. With bounds 2 and 4, a count of 3 picks the second entry. If no
        /// bound covers the count, the last entry is used. Last() throws on an empty list.
        /// </summary>
        public PizzaDistributionSuccessConditions GetDistributionConditions(int ingredientTypeCount)
        {
            for (int index = 0; index < pizzaDistributionSuccessConditionsByIngredientsCount.Count; index++)
            {
                if (pizzaDistributionSuccessConditionsByIngredientsCount[index].MaxNumberOfIngredients >= ingredientTypeCount)
                {
                    return pizzaDistributionSuccessConditionsByIngredientsCount[index];
                }
            }
            return pizzaDistributionSuccessConditionsByIngredientsCount.Last();
        }
        
        public float ScoringCutsAngle
        {
            get { return scoringCutAngle; }
        }

        /// <summary>
        /// The cap applies only when an entry's key equals the exact failed-ingredient count.
        /// Without such an entry the result is None whatever the score. The comparison uses the
        /// enum's underlying order.
        /// </summary>
        public OrderSummaryData.ScoreType GetCappedScore(float value, int numberOfFailedIngredients)
        {
            var score = GetScore(value);
            var cap = failedIngredientsScoreCap.Find(data => data.Key == numberOfFailedIngredients);
            if (cap != null)
            {
                if (score > cap.Value)
                {
                    return cap.Value;
                }
                return score;
            }

            return OrderSummaryData.ScoreType.None;
        }
        
        /// <summary>
        /// Walks the thresholds from last to first and returns the first whose key is at or below
        /// value. With keys 0, 50 and 80, a value of 65 yields the key-50 score. A value below
        /// every key gives None.
        /// </summary>
        private OrderSummaryData.ScoreType GetScore(float value)
        {
            for (int index = scoringThresholds.Count - 1; index >= 0; index--)
            {
                if (scoringThresholds[index].Key <= value)
                {
                    return scoringThresholds[index].Value;
                }
            }

            return OrderSummaryData.ScoreType.None;
        }
    }

    [Serializable]
    public class PizzaFailedIngredientsScoreCap : SerializablePair<int, OrderSummaryData.ScoreType>
    {
        /// <summary>
        /// The Value's name serves as the pair's NiceName. The same holds for the threshold pair.
        /// </summary>
        protected override string NiceName { get { return Value.ToString(); } }
    }

    [Serializable]
    public class PizzaIngredientScoreThreshold : SerializablePair<float, OrderSummaryData.ScoreType>
    {
        protected override string NiceName { get { return Value.ToString(); } }
    }
}

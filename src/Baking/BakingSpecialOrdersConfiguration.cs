/*
 * Holds the tuning for special orders. Scalar settings are filled through the PropertyInitialize
 * attributes, and four lookup tables are copied from a BakingSpecialOrdersConfigurationNode when
 * Initialize runs. The ranking-tier getters return 0 for a missing tier, and the cake-score lookup
 * falls back to Angry. The checkout window is derived from the global baking day's begin and end
 * hours, pulled in by one hour at each end. Initialize fills the tables with Dictionary.Add, so
 * running it a second time throws on the keys already present.
 */
using System;
using System.Collections.Generic;
using Baking.GameplayFlow.SpecialOrders;
using Configuration;
using UnityEngine;
using UnityEngine.Assertions;

namespace Baking
{
    [PropertyInitializeDefaultType(typeof(BakingSpecialOrdersConfigurationNode))]
    public class BakingSpecialOrdersConfiguration
    {
        [PropertyInitialize]
        public float OrderAppearanceMaximumDayTimeRatio { get; private set; }

        [PropertyInitialize]
        public int OrderMinimumRealizationDay { get; private set; }

        [PropertyInitialize]
        public int OrderMaximumRealizationDay { get; private set; }

        [PropertyInitialize]
        public int OrderBaseCakeScoreFluctuation { get; private set; }

        [PropertyInitialize]
        public int OrderCheckoutMinimumSecondsDuration { get; private set; }

        [PropertyInitialize]
        public SpecialOrdersRequirementsGeneratorDefinition StandardRequirementsGenerator { get; private set; }

        [PropertyInitialize]
        public Vector2Int DefaultShapePortionDefinition { get; private set; }

        /// <summary>
        /// The tables start empty. Before Initialize the getters return their fallbacks (0, Angry,
        /// false) instead of failing.
        /// </summary>
        private Dictionary<BakeryRankingTier, int> DaysDelayBetweenNewSpecialOrders { get; set; } = new();
        private Dictionary<BakeryRankingTier, int> DayNewSpecialOrderCount { get; set; } = new();
        private Dictionary<SocialReactionType, Vector2Int> ReactionTypeToCakeScore { get; set; } = new();
        private Dictionary<string, Vector2Int> ShapeHashtagToPortionDefinition { get; set; } = new();

        /// <summary>
        /// Gives the same value as GetOrderCheckoutBeginHour. For example, a DayBeginHour of 8
        /// gives 9.
        /// </summary>
        public int MinimumRealizationInGameHour => Game.Configurations.Baking.DayBeginHour + 1;

        public int MaximumRealizationInGameHour => Game.Configurations.Baking.DayEndHour - 1;

        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }

        /// <summary>
        /// Returns 0 when the tier has no entry in the configuration node, so that tier behaves as
        /// having no delay.
        /// </summary>
        public int GetDaysDelayBetweenNewSpecialOrders(BakeryRankingTier rankingTier)
        {
            if (DaysDelayBetweenNewSpecialOrders.ContainsKey(rankingTier))
            {
                return DaysDelayBetweenNewSpecialOrders[rankingTier];
            }

            return 0;
        }

        public int GetDayNewSpecialOrderCount(BakeryRankingTier rankingTier)
        {
            if (DayNewSpecialOrderCount.ContainsKey(rankingTier))
            {
                return DayNewSpecialOrderCount[rankingTier];
            }

            return 0;
        }

        /// <summary>
        /// Ranges are inclusive at both ends, and the first pair enumerated whose range holds the
        /// score wins. If ranges overlap, the result depends on the dictionary's enumeration order.
        /// For example, with one range of (60, 100), a score of 60 or 100 matches it, while 59
        /// falls through to Angry unless another range covers it.
        /// </summary>
        public SocialReactionType GetReactionTypeByCakeScore(int cakeScore)
        {
            foreach (KeyValuePair<SocialReactionType, Vector2Int> pair in ReactionTypeToCakeScore)
            {
                if (cakeScore >= pair.Value.x &&
                    cakeScore <= pair.Value.y)
                {
                    return pair.Key;
                }
            }

            return SocialReactionType.Angry;
        }

        /// <summary>
        /// For example, a DayBeginHour of 8 and a DayEndHour of 20 give 19 - 9 = 10 hours, which
        /// GetMinutesSpanForOrderCheckout turns into 600 minutes.
        /// </summary>
        public int GetHoursSpanForOrderCheckout()
        {
            return GetOrderCheckoutEndHour() - GetOrderCheckoutBeginHour();
        }

        public int GetMinutesSpanForOrderCheckout()
        {
            return GetHoursSpanForOrderCheckout() * 60;
        }

        public int GetOrderCheckoutBeginHour()
        {
            return Game.Configurations.Baking.DayBeginHour + 1;
        }

        public int GetOrderCheckoutEndHour()
        {
            return Game.Configurations.Baking.DayEndHour - 1;
        }

        /// <summary>
        /// Reads the maximum through the global Game.Configurations instance, not through this
        /// object's own property. Unity's float Random.Range returns a value between 0 and that
        /// maximum, with both ends inclusive.
        /// </summary>
        public float GetOrderRandomAppearanceTimeRatio()
        {
            float minimumOrderAppearanceDayRatio = 0;
            float maximumOrderAppearanceDayRatio =
                Game.Configurations.Baking.SpecialOrders.OrderAppearanceMaximumDayTimeRatio;

            return UnityEngine.Random.Range(minimumOrderAppearanceDayRatio, maximumOrderAppearanceDayRatio);
        }

        /// <summary>
        /// On a miss, TryGetValue leaves the out value at Vector2Int.zero and the method returns
        /// false. Keys are compared as exact, case-sensitive strings.
        /// </summary>
        public bool TryGetShapeHashtagPortionDefinition(string hashtagName, out Vector2Int portionDefinition)
        {
            portionDefinition = Vector2Int.zero;

            if (ShapeHashtagToPortionDefinition.TryGetValue(hashtagName, out portionDefinition))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The four collections are copied in order with Dictionary.Add. A duplicate key in any of
        /// them throws and leaves the later tables unfilled.
        /// </summary>
        private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
        {
            BakingSpecialOrdersConfigurationNode specialOrdersConfigurationNode =
                configurationNodesCollection.GetNode<BakingSpecialOrdersConfigurationNode>();

            foreach (BakingSpecialOrdersConfigurationNode.DaysDelayBetweenNewSpecialOrdersRecord record in
                     specialOrdersConfigurationNode.DaysDelayBetweenNewSpecialOrdersCollection)
            {
                DaysDelayBetweenNewSpecialOrders.Add(record.Key, record.Value);
            }

            foreach (BakingSpecialOrdersConfigurationNode.DayNewSpecialOrderCountRecord record in
                     specialOrdersConfigurationNode.DayNewSpecialOrderCountCollection)
            {
                DayNewSpecialOrderCount.Add(record.Key, record.Value);
            }

            foreach (BakingSpecialOrdersConfigurationNode.ReactionTypeToCakeScoreRecord record in
                     specialOrdersConfigurationNode.ReactionTypeToCakeScoreCollection)
            {
                ReactionTypeToCakeScore.Add(record.Key, record.Value);
            }

            foreach (BakingSpecialOrdersConfigurationNode.ShapeHashtagPortionDefinition shapeHashtagDefinition in
                     specialOrdersConfigurationNode.ShapeHashtagPortionDefinitionCollection)
            {
                ShapeHashtagToPortionDefinition.Add(shapeHashtagDefinition.Key, shapeHashtagDefinition.Value);
            }
        }
    }
}

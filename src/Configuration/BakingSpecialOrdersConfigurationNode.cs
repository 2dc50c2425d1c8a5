/*
 * Holds the editor-set tuning values for special orders in baking: when orders may appear, how
 * many days their completion window spans, score fluctuation, checkout duration, portion ranges
 * and the requirements generator. Each private serialized field is paired with a read-only
 * property, so other code reads these values but does not reassign them. Per-tier delays and
 * counts, reaction scores and hashtag portions are kept as lists of pairs rather than
 * dictionaries. This means duplicate or missing keys are possible, and lookup by key is left to
 * the consumer.
 */
using System;
using UnityEngine;
using LanleTix;
using Baking;
using Baking.GameplayFlow.SpecialOrders;
using System.Collections.Generic;
using Configuration;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingSpecialOrdersConfigurationNode", menuName = "Configuration/Baking/Special Orders Configuration Node")]
    public class BakingSpecialOrdersConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Each record closes the generic SerializablePair over concrete types and carries
        /// [Serializable], so Unity can store lists of them as ordinary serialized fields.
        /// </summary>
        [Serializable]
        public class DaysDelayBetweenNewSpecialOrdersRecord : SerializablePair<BakeryRankingTier, int> { }
        [Serializable]
        public class DayNewSpecialOrderCountRecord : SerializablePair<BakeryRankingTier, int> { }
        [Serializable]
        public class ReactionTypeToCakeScoreRecord : SerializablePair<SocialReactionType, Vector2Int> { }
        [Serializable]
        public class ShapeHashtagPortionDefinition : SerializablePair<string, Vector2Int> { }

        public float OrderAppearanceMaximumDayTimeRatio => orderAppearanceMaximumDayTimeRatio;
        public int OrderMaximumRealizationDay => orderMaximumRealizationDay;
        public int OrderMinimumRealizationDay => orderMinimumRealizationDay;
        public int OrderBaseCakeScoreFluctuation => orderBaseCakeScoreFluctuation;
        public int OrderCheckoutMinimumSecondsDuration => orderCheckoutMinimumSecondsDuration;
        /// <summary>
        /// Same Vector2Int form as the values in shapeHashtagPortionDefinitionCollection; its
        /// serialized default is (8, 20).
        /// </summary>
        public Vector2Int DefaultShapePortionDefinition => defaultShapePortionDefinition;
        /// <summary>
        /// These list properties return the serialized lists themselves typed as IReadOnlyList, so
        /// no copy is made and later edits to the asset show through.
        /// </summary>
        public IReadOnlyList<DaysDelayBetweenNewSpecialOrdersRecord> DaysDelayBetweenNewSpecialOrdersCollection => daysDelayBetweenNewSpecialOrdersCollection;
        public IReadOnlyList<DayNewSpecialOrderCountRecord> DayNewSpecialOrderCountCollection => dayNewSpecialOrderCountCollection;
        public IReadOnlyList<ReactionTypeToCakeScoreRecord> ReactionTypeToCakeScoreCollection => reactionTypeToCakeScoreCollection;
        public IReadOnlyList<ShapeHashtagPortionDefinition> ShapeHashtagPortionDefinitionCollection => shapeHashtagPortionDefinitionCollection;

        public SpecialOrdersRequirementsGeneratorDefinition StandardRequirementsGenerator => standardRequirementsGenerator;

        [SerializeField]
        private float orderAppearanceMaximumDayTimeRatio;

        [SerializeField]
        private int orderMaximumRealizationDay;

        /// <summary>
        /// Defaults to 1, while orderMaximumRealizationDay has no initializer and starts at 0 until
        /// it is set in the Inspector.
        /// </summary>
        [SerializeField]
        private int orderMinimumRealizationDay = 1;

        [SerializeField]
        private int orderBaseCakeScoreFluctuation = 10;

        [SerializeField]
        private int orderCheckoutMinimumSecondsDuration = 10;

        [SerializeField]
        private Vector2Int defaultShapePortionDefinition = new Vector2Int(8, 20);

        [SerializeField]
        private List<DaysDelayBetweenNewSpecialOrdersRecord> daysDelayBetweenNewSpecialOrdersCollection = new List<DaysDelayBetweenNewSpecialOrdersRecord>();

        [SerializeField]
        private List<DayNewSpecialOrderCountRecord> dayNewSpecialOrderCountCollection = new List<DayNewSpecialOrderCountRecord>();

        [SerializeField]
        private List<ReactionTypeToCakeScoreRecord> reactionTypeToCakeScoreCollection = new List<ReactionTypeToCakeScoreRecord>();

        [SerializeField]
        private List<ShapeHashtagPortionDefinition> shapeHashtagPortionDefinitionCollection = new List<ShapeHashtagPortionDefinition>();

        [SerializeField]
        private SpecialOrdersRequirementsGeneratorDefinition standardRequirementsGenerator;
    }
}

/*
 * Tamagoyaki tuning values filled by the property initializer. The allowed liquids come from an
 * aggregated list and are exposed read-only, and membership in that list decides whether a liquid
 * may be used.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiTamagoyakiConfigurationNode))]
    public class SushiTamagoyakiConfiguration
    {
        //Gamedesign
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer), CustomPropertyName = "TamagoyakiAllowedLiquids")]
        private List<int> TamagoyakiAllowedLiquidsInternal { get; set; }
        /// <summary>
        /// This exposes the same list object as a read-only view, without copying it.
        /// </summary>
        public IReadOnlyList<int> TamagoyakiAllowedLiquids => TamagoyakiAllowedLiquidsInternal;
        /// <summary>
        /// The Min and Max pairs are read as they are; nothing here checks that a Min is not above
        /// its Max.
        /// </summary>
        [PropertyInitialize]
        public int MaximumRollCount { get; private set; }
        [PropertyInitialize]
        public int RollingTempRangeMin { get; private set; }
        [PropertyInitialize]
        public int RollingTempRangeMax { get; private set; }
        [PropertyInitialize]
        public int MixAddingTempRangeMin { get; private set; }
        [PropertyInitialize]
        public int MixAddingTempRangeMax { get; private set; }
        [PropertyInitialize]
        public Vector2 TamagoyakiProperFryLiquidRange { get; private set; }
        [PropertyInitialize]
        public float TamagoyakiImproperLiquidHeatMultiplier { get; private set; }
        [PropertyInitialize]
        public float MixtureQuantityPerPour { get; private set; }
        
        //Logic
        public bool IsLiquidAllowedForTamagoyaki(int ingredientId) => 
            TamagoyakiAllowedLiquidsInternal.Contains(ingredientId);
    }
}

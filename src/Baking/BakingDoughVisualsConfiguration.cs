using Configuration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Contains configuration for dough visuals.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(BakingDoughVisualsConfigurationNode))]
    public class BakingDoughVisualsConfiguration
    {
        /// <summary>
        /// Gets the underbaked minimum bake points percentage.
        /// </summary>
        [PropertyInitialize]
        public float UnderbakedMinimumBakePointsPercentage { get; private set; }

        /// <summary>
        /// Gets the underbaked color saturation percentage decrease.
        /// </summary>
        [PropertyInitialize]
        public float UnderbakedColorSaturationPercentageDecrease { get; private set; }

        /// <summary>
        /// Gets the color of the overbaked.
        /// </summary>
        [PropertyInitialize]
        public Color OverbakedColor { get; private set; }

        /// <summary>
        /// Gets the name of the dough material color property.
        /// </summary>
        [PropertyInitialize]
        public string DoughMaterialColorPropertyName { get; private set; }

        /// <summary>
        /// Gets the name of the dough material glossiness property.
        /// </summary>
        [PropertyInitialize]
        public string DoughMaterialGlossinessPropertyName { get; private set; }

        /// <summary>
        /// Gets the curve which describes blending between underbaked and optimal color.
        /// </summary>
        [PropertyInitialize]
        public AnimationCurve UnderbakedToOptimalSaturationBlendCurve { get; private set; }

        /// <summary>
        /// Gets the curve which describes blending between optimal and overbaked color.
        /// </summary>
        [PropertyInitialize]
        public AnimationCurve OptimalToOverbakedColorBlendCurve { get; private set; }

        /// <summary>
        /// Gets the list of dough materials based on the puffiness value.
        /// </summary>
        [PropertyInitialize]
        private List<DoughMaterialData> DoughMaterialDataCollection { get; set; }

        /// <summary>
        /// Gets the list of dough material glossiness ranges based on the moisture value.
        /// </summary>
        [PropertyInitialize]
        private List<DoughMaterialGlossinessData> DoughMaterialGlossinessDataCollection { get; set; }

        /// <summary>
        /// Finds the dough material.
        /// </summary>
        /// <param name="bakingProductStats">The baking product stats.</param>
        /// <returns></returns>
        public Material FindDoughMaterial(List<BakingProductStats> bakingProductStats)
        {
            // Entries are checked in list order and the first matching range wins.
            float puffiness = DoughStats.CalculateTotalPuffinessValue(bakingProductStats);

            foreach(DoughMaterialData iterateElement in DoughMaterialDataCollection)
            {
                // The test needs x ≥ value ≥ y, so a range only matches when stored high first,
                // for example (0.8, 0.5) matches 0.6.
                if (iterateElement.RequiredPuffinessValueRange.x >= puffiness && iterateElement.RequiredPuffinessValueRange.y <= puffiness)
                {
                    return iterateElement.DoughMaterial;
                }
            }

            // When no range matches, the last entry is the fallback; an empty list gives null.
            if (DoughMaterialDataCollection.Count > 0)
            {
                return DoughMaterialDataCollection.Last().DoughMaterial;
            }

            return null;
        }

        /// <summary>
        /// Evaluates dough material glossiness value.
        /// </summary>
        /// <param name="bakingProductStats">The baking product stats.</param>
        /// <returns> Dough glossiness based on the dough moisture value.</returns>
        public float EvaluateDoughMaterialGlossiness(List<BakingProductStats> bakingProductStats)
        {
            float totalMoisture = DoughStats.CalculateTotalMoistureValue(bakingProductStats);

            foreach (DoughMaterialGlossinessData materialData in DoughMaterialGlossinessDataCollection)
            {
                Vector2 moistureValueRange = materialData.RequiredMoistureValueRange;
                Vector2 glossinessRange = materialData.GlossinessRange;

                // Same high-first order as the puffiness ranges: x is the upper moisture bound and
                // y the lower one.
                if (moistureValueRange.x >= totalMoisture && moistureValueRange.y <= totalMoisture)
                {
                    // InverseLerp from x to y maps x to 0 and y to 1, so glossinessRange.x belongs
                    // to the higher-moisture end.
                    float t = Mathf.InverseLerp(moistureValueRange.x, moistureValueRange.y, totalMoisture);
                    return Mathf.Lerp(glossinessRange.x, glossinessRange.y, t);
                }
            }

            // Moisture outside every range gives zero glossiness.
            return 0f;
        }
    }
}

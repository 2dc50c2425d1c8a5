/*
 * Configuration asset of dough appearance settings: bake-point and saturation percentages, an
 * overbaked colour, blend curves, material property names and per-dough material and glossiness
 * data. It only stores these values and exposes them through read-only getters, with no checks on
 * ranges or curve shapes.
 */
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingDoughVisualsConfigurationNode", menuName = "Configuration/Baking Dough Visuals Configuration Node")]
    public class BakingDoughVisualsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private float underbakedMinimumBakePointsPercentage;
        [SerializeField]
        private float underbakedColorSaturationPercentageDecrease;
        [SerializeField]
        private Color overbakedColor;
        /// <summary>
        /// Material property names for colour and glossiness, defaulting to _Color and _Gloss; a
        /// shader that uses other names needs these changed in the inspector.
        /// </summary>
        [SerializeField]
        private string doughMaterialColorPropertyName = "_Color";
        [SerializeField]
        private string doughMaterialGlossinessPropertyName = "_Gloss";
        /// <summary>
        /// Two curves, one for blending underbaked into optimal saturation and one for optimal into
        /// overbaked colour; their shapes are set only in the inspector.
        /// </summary>
        [SerializeField]
        private AnimationCurve underbakedToOptimalSaturationBlendCurve;
        [SerializeField]
        private AnimationCurve optimalToOverbakedColorBlendCurve;
        [SerializeField]
        private List<DoughMaterialData> doughMaterialDataCollection;
        [SerializeField]
        private List<DoughMaterialGlossinessData> doughMaterialGlossinessDataCollection;

        public float UnderbakedMinimumBakePointsPercentage => underbakedMinimumBakePointsPercentage;
        public float UnderbakedColorSaturationPercentageDecrease => underbakedColorSaturationPercentageDecrease;
        public Color OverbakedColor => overbakedColor;

        public string DoughMaterialColorPropertyName => doughMaterialColorPropertyName;
        public string DoughMaterialGlossinessPropertyName => doughMaterialGlossinessPropertyName;

        public AnimationCurve UnderbakedToOptimalSaturationBlendCurve => underbakedToOptimalSaturationBlendCurve;
        public AnimationCurve OptimalToOverbakedColorBlendCurve => optimalToOverbakedColorBlendCurve;
        public List<DoughMaterialData> DoughMaterialDataCollection => doughMaterialDataCollection;
        public List<DoughMaterialGlossinessData> DoughMaterialGlossinessDataCollection => doughMaterialGlossinessDataCollection;
    }
}

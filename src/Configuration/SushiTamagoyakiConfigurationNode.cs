/*
 * ScriptableObject configuration node, created from the Unity asset menu, that holds tamagoyaki
 * cooking limits. These are the maximum roll count, temperature windows for rolling and for
 * pouring more mix, the mix quantity per pour, the proper fry liquid range, a heat multiplier for
 * improper liquid and the allowed liquid ids. The fields are edited in the inspector and read
 * through get-only properties.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiIngredientsConfigurationNode", menuName = "Configuration/Sushi/Sushi Tamagoyaki Configuration Node")]
    public class SushiTamagoyakiConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Header("Tamagoyaki Specific")]

        [SerializeField]
        int maximumRollCount = 3;

        /// <summary>
        /// With the defaults of 100 and 190, rolling is allowed from the perfectly cooked point up
        /// to 10 below burned.
        /// </summary>
        [Tooltip("below this temperature it's impossible to roll." +
            " 0-100 is initial cooking, 100-200 is overcooking." +
            " 0 = raw, 100 = perfectly cooked, 200 = burned")]
        [SerializeField]
        int rollingTempRangeMin = 100;

        [Tooltip("above this temperature it's impossible to roll." +
            " 0-100 is initial cooking, 100-200 is overcooking." +
            " 0 = raw, 100 = perfectly cooked, 200 = burned")]
        [SerializeField]
        int rollingTempRangeMax = 190;

        /// <summary>
        /// Adding mix uses its own window, which defaults to the same 100 to 190 as rolling;
        /// changing one window does not change the other.
        /// </summary>
        [Tooltip("below this temperature it's impossible to add next batch of omelette mix." +
                    " 0-100 is initial cooking, 100-200 is overcooking." +
                    " 0 = raw, 100 = perfectly cooked, 200 = burned")]
        [SerializeField]
        int mixAddingTempRangeMin = 100;

        [Tooltip("above this temperature it's impossible to add next batch of omelette mix." +
                    " 0-100 is initial cooking, 100-200 is overcooking." +
                    " 0 = raw, 100 = perfectly cooked, 200 = burned")]
        [SerializeField]
        int mixAddingTempRangeMax = 190;

        /// <summary>
        /// Defaults to 30 per pour unless the asset sets another value.
        /// </summary>
        [SerializeField]
        float mixtureQuantityPerPour = 30;

        [Tooltip("Expressed in milliliters.")]
        [SerializeField]
        Vector2 tamagoyakiProperFryLiquidRange;

        /// <summary>
        /// Has no initializer, so it is 0 until set in the asset.
        /// </summary>
        [SerializeField]
        float tamagoyakiImproperLiquidHeatMultiplier;

        /// <summary>
        /// Starts empty rather than null and is exposed as IReadOnlyList, so that interface offers
        /// no way to add liquids.
        /// </summary>
        [SerializeField]
        List<int> tamagoyakiAllowedLiquids = new List<int>();

        /// <summary>
        /// These are get-only accessors; the values come only from the serialized asset data.
        /// </summary>
        public int MaximumRollCount => maximumRollCount;
        public int RollingTempRangeMin => rollingTempRangeMin;
        public int RollingTempRangeMax => rollingTempRangeMax;
        public int MixAddingTempRangeMin => mixAddingTempRangeMin;
        public int MixAddingTempRangeMax => mixAddingTempRangeMax;
        public Vector2 TamagoyakiProperFryLiquidRange => tamagoyakiProperFryLiquidRange;
        public float TamagoyakiImproperLiquidHeatMultiplier => tamagoyakiImproperLiquidHeatMultiplier;
        public IReadOnlyList<int> TamagoyakiAllowedLiquids => tamagoyakiAllowedLiquids;
        public float MixtureQuantityPerPour => mixtureQuantityPerPour;
    }
}

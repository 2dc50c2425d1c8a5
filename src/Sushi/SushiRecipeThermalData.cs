/*
 * Serializable thermal requirement for one goodness type. It is stored as a 0 to 1 fraction and
 * exposed as a percentage.
 */
using System;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class SushiRecipeThermalData
    {
        public const float PROPER_THERMALS_VALUE = 1f;

        [SerializeField] private GoodnesType goodnessType;
        [Range(0f, 1f)]
        [SerializeField] private float requiredValue;

        public GoodnesType GoodnessType => goodnessType;
        /// <summary>
        /// For example, a stored 0.75 is reported as 75. PROPER_THERMALS_VALUE is on the 0 to 1
        /// scale, not the percent scale.
        /// </summary>
        public float RequiredValue => requiredValue * 100;

        public SushiRecipeThermalData(GoodnesType goodnessType, float requiredValue)
        {
            this.goodnessType = goodnessType;
            this.requiredValue = requiredValue;
        }
    }
}

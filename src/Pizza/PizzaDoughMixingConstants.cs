/*
 * Serializable holder of four tunable ratio limits for dough mixing, exposed as read-only
 * properties. The defaults are 0.5 and 0.7 for the water ratio bounds, 0.8 for the
 * water-to-ingredients minimum and 0.99 for the liquid-to-ingredients maximum.
 */
using System;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class PizzaDoughMixingConstants
    {
        [SerializeField] private float minAcceptableDoughWaterRatio = 0.5f;
        [SerializeField] private float maxAcceptableDoughWaterRatio = 0.7f;
        [SerializeField] private float minAcceptableDoughWaterToIngredientsRatio = 0.8f;
        [SerializeField] private float maxDoughLiquidToIngredientsRatio = 0.99f;
        public float MinAcceptableDoughToWaterRatio { get => minAcceptableDoughWaterRatio; }
        public float MaxAcceptableDoughToWaterRatio { get => maxAcceptableDoughWaterRatio; }
        public float MinAcceptableDoughWaterToIngredientsRatio { get => minAcceptableDoughWaterToIngredientsRatio; }
        public float MaxDoughLiquidToIngredientsRatio { get => maxDoughLiquidToIngredientsRatio; }
    }
}

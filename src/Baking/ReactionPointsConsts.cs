/*
 * Serializable per-unit reaction rates for each decoration kind, editable in the inspector.
 * Dusting per gram defaults to 0, and the other rates have non-zero defaults.
 */
using System;

namespace Baking
{
    [Serializable]
    public class ReactionPointsConsts
    {
        public float reactionPerDustingGram;
        public float reactionsPerFrostingSide = 10f;
        public float reactionsPerIntervalOfWhippedCream = 0.5f;
        public float reactionsPerInstanceOfWhippedCream = 1f;
        public float reactionPerToppingInstance = 1f;
        public float reactionsPerFruitFragment = 5f;
        public float reactionsPerDecoration = 5f;
    }
}

/*
 * A BasicPerk that exposes one inspector-set float, the earning experience percentage addition, as
 * a read-only property.
 */
using UnityEngine;

namespace Sushi
{
    public class FastLearner : BasicPerk
    {
        public float EarningExperiencePercentageAddition => earningExperiencePercentageAddition;

        [SerializeField] private float earningExperiencePercentageAddition;
    }
}

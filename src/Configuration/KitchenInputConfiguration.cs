/*
 * Kitchen input settings copied by property initialization from same-named members of
 * KitchenInputConfigurationNode. They cover which layers count as clickable, the hover range and
 * its step, and the throw force rate with its bounds.
 */
using Configuration;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(KitchenInputConfigurationNode))]
    public class KitchenInputConfiguration
    {
        [PropertyInitialize]
        public LayerMask ClickableLayer { get; private set; }

        [PropertyInitialize]
        public float MaxHoverRange { get; private set; }

        [PropertyInitialize]
        public float HoverRangeStep { get; private set; }

        [PropertyInitialize]
        public float ThrowForceAddSpeed { get; private set; }
        [PropertyInitialize]
        public float ThrowForceMin { get; private set; }
        [PropertyInitialize]
        public float ThrowForceMax { get; private set; }
    }
}

/*
 * Holds visual effect settings filled by property initialization, by default from a
 * VisualEffectsConfigurationNode. TrailRenderer is taken from a
 * VisualEffectsExtendedConfigurationNode instead, and the bundle name list is filled by its own
 * initializer type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType((typeof(VisualEffectsConfigurationNode)))]
    public class VisualEffectsConfiguration
    {
        [PropertyInitialize(SourceObjectType = typeof(VisualEffectsExtendedConfigurationNode))]
        public GameObject TrailRenderer
        {
            get;
            private set;
        }
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<string> VisualEffectsAssetBundleNames { get; private set; } = new List<string>();
    }
}

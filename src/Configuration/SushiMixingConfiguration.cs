/*
 * Holds the list of mix sequences and a fallback sequence, both filled through PropertyInitialize
 * with SushiMixingConfigurationNode as the default source.
 */
using System.Collections.Generic;

using AssetBundles;

using Sushi.Configuration;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiMixingConfigurationNode))]
    public class SushiMixingConfiguration
    {
        [PropertyInitialize]
        public IReadOnlyList<SushiMixSequenceConfigData> MixSequenceCollection { get; private set; }

        [PropertyInitialize]
        public SushiMixSequenceConfigData FallbackMixingSequence { get; private set; }
    }
}

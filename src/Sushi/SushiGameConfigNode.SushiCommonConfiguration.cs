/*
 * Common sushi settings whose TimeData is marked for property initialization, with
 * SushiCommonConfigurationNode as the default type.
 */
using Configuration;

namespace Sushi
{
    [PropertyInitializeDefaultType(typeof(SushiCommonConfigurationNode))]
    public class SushiCommonConfiguration
    {
        [PropertyInitialize]
        public SushiTimeConfigurationData TimeData { get; private set; }
    }
}

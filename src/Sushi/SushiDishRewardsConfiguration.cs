/*
 * Wraps the dish rewards config data, initialized through a property attribute with
 * SushiDishRewardsConfigurationNode as default node type.
 */
using Configuration;
using Newtonsoft.Json;
using Sushi.Configuration;

namespace Sushi
{
    [PropertyInitializeDefaultType(typeof(SushiDishRewardsConfigurationNode))]
    public class SushiDishRewardsConfiguration
    {
        [PropertyInitialize]
        public SushiDishRewardsConfigurationData ConfigData { get; private set; }
    }
}

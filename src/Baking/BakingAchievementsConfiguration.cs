using System.Collections.Generic;
using Configuration;

namespace Baking
{
    /// <summary>
    /// Data of the baking achievements, read from the achievement node.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(BakingAchievementConfigurationNode))]
    public class BakingAchievementsConfiguration
    {
        [PropertyInitialize]
        public List<int> FormsIds { get; private set; }
    }
}

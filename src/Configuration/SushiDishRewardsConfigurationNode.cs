/*
 * Holds a single serialized SushiDishRewardsConfigurationData object from Sushi.Configuration and
 * exposes it through the read-only ConfigData property.
 */
using Sushi.Configuration;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "SushiDishRewardsConfigurationNode", 
        menuName = "Configuration/Sushi/Dish Rewards Configuration Node")]
    public class SushiDishRewardsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private SushiDishRewardsConfigurationData configData = default;
        public SushiDishRewardsConfigurationData ConfigData => configData;
    }
}

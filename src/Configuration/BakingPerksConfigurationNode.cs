/*
 * Configuration asset of perk point rewards and perk prices. Three lists of the same reward type
 * are kept apart by source, end of day, special orders and photo of the day, and each has its own
 * getter; a fourth list holds perk prices. All start empty and are returned as the live lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Baking;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingPerksConfigurationNode", menuName = "Configuration/Baking/Perks Configuration Node")]
    public class BakingPerksConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// The reward lists share one entry type, so only the field an entry sits in tells which
        /// source it belongs to.
        /// </summary>
        [SerializeField]
        private List<BakingPerkPointsRewardData> rewardAtEndOfDay = new List<BakingPerkPointsRewardData>();
        [SerializeField]
        private List<BakingPerkPointsRewardData> rewardBySpecialOrderCollection = new List<BakingPerkPointsRewardData>();
        [SerializeField]
        private List<BakingPerkPointsRewardData> rewardByPhotoOfTheDayCollection = new List<BakingPerkPointsRewardData>();
        [SerializeField]
        private List<BakingPerkPriceData> perkPriceDataCollection = new List<BakingPerkPriceData>();

        public List<BakingPerkPointsRewardData> RewardAtEndOfDayCollection => rewardAtEndOfDay;
        public List<BakingPerkPointsRewardData> RewardBySpecialOrderCollection => rewardBySpecialOrderCollection;
        public List<BakingPerkPointsRewardData> RewardByPhotoOfTheDayCollection => rewardByPhotoOfTheDayCollection;
        public List<BakingPerkPriceData> PerkPriceDataCollection => perkPriceDataCollection;
    }
}

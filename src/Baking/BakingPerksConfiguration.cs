using Configuration;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class BakingPerkPointsRewardData
    {
        [SerializeField]
        private BakeryRankingTier rankingTier;
        [SerializeField]
        private int perkPointsReward;

        public BakeryRankingTier RankingTier
        {
            get
            {
                return rankingTier;
            }
        }

        public int PerkPointsReward
        {
            get
            {
                return perkPointsReward;
            }
        }

        /// <summary>
        /// A parameterless constructor is kept for serialization.
        /// </summary>
        public BakingPerkPointsRewardData()
        {

        }

        public BakingPerkPointsRewardData(BakeryRankingTier rankingTier, int perkPointsReward)
        {
            this.rankingTier = rankingTier;
            this.perkPointsReward = perkPointsReward;
        }
    }

    [Serializable]
    public class BakingPerkPriceData
    {
        [SerializeField]
        private int perkID;
        [SerializeField]
        private int requiredPerkPoints;

        public int PerkID
        {
            get
            {
                return perkID;
            }
        }

        public int RequiredPerkPoints
        {
            get
            {
                return requiredPerkPoints;
            }
        }

        public BakingPerkPriceData()
        {

        }

        public BakingPerkPriceData(int perkID, int requiredPerkPoints)
        {
            this.perkID = perkID;
            this.requiredPerkPoints = requiredPerkPoints;
        }
    }

    /// <summary>
    /// Contains rewards data for perk points.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(BakingPerksConfigurationNode))]
    public class BakingPerksConfiguration
    {
        /// <summary>
        /// Gets the collection of the rewards for by day completion
        /// </summary>
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<BakingPerkPointsRewardData> RewardAtEndOfDayCollection { get; set; } = new List<BakingPerkPointsRewardData>();

        /// <summary>
        /// Gets the collection of the rewards by special order.
        /// </summary>
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<BakingPerkPointsRewardData> RewardBySpecialOrderCollection { get; set; } = new List<BakingPerkPointsRewardData>();

        /// <summary>
        /// Gets the collection of the rewards by photos of the day.
        /// </summary>
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<BakingPerkPointsRewardData> RewardByPhotoOfTheDayCollection { get; set; } = new List<BakingPerkPointsRewardData>();

        /// <summary>
        /// Gets the collection of the prices of the perks.
        /// </summary>
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<BakingPerkPriceData> PerkPriceDataCollection { get; set; } = new List<BakingPerkPriceData>();
        /// <summary>
        /// Get reward points based on <see cref="BakeryRankingTier"/>
        /// </summary>
        /// <param name="rankingTier"> Ranking Tier.</param>
        /// <returns> Reward amount.</returns>
        public int GetPerkPointsRewardForEndOfDay(BakeryRankingTier rankingTier)
        {
            // A tier with no entry rewards 0; when several entries share a tier, the first one
            // wins.
            return FindRankingRewardData(rankingTier, RewardAtEndOfDayCollection)?.PerkPointsReward ?? 0;
        }
        
        /// <summary>
        /// Get reward points based on <see cref="BakeryRankingTier"/>
        /// </summary>
        /// <param name="rankingTier"> Ranking Tier.</param>
        /// <returns> Reward amount.</returns>
        public int GetPerkPointsRewardForSpecialOrder(BakeryRankingTier rankingTier)
        {
            return FindRankingRewardData(rankingTier, RewardBySpecialOrderCollection)?.PerkPointsReward ?? 0;
        }

        /// <summary>
        /// Get reward points based on <see cref="BakeryRankingTier"/>
        /// </summary>
        /// <param name="rankingTier"> Ranking Tier.</param>
        /// <returns> Reward amount.</returns>
        public int GetPerkPointsRewardForPhotoOfTheDay(BakeryRankingTier rankingTier)
        {
            return FindRankingRewardData(rankingTier, RewardByPhotoOfTheDayCollection)?.PerkPointsReward ?? 0;
        }

        /// <summary>
        /// Gets the perk price based on the perk id.
        /// </summary>
        /// <param name="perkID">The perk id.</param>
        /// <returns> The perk price.</returns>
        public int GetPerkPrice(int perkID)
        {
            // An unlisted perk costs 0 points, which makes it free.
            return PerkPriceDataCollection.Find((BakingPerkPriceData element) => element.PerkID == perkID)?.RequiredPerkPoints ?? 0;
        }

        /// <summary>
        /// Find the <see cref="BakingPerkPointsRewardData"/> linked to certain <see cref="BakeryRankingTier"/>
        /// </summary>
        /// <param name="rankingTier"> Ranking tier.</param>
        /// <param name="collection"> The collection of the reward data.</param>
        /// <returns> Found ranking reward data</returns>
        private BakingPerkPointsRewardData FindRankingRewardData(BakeryRankingTier rankingTier, List<BakingPerkPointsRewardData> collection)
        {
            return collection.Find((BakingPerkPointsRewardData element) => element.RankingTier == rankingTier);
        }
    }
}

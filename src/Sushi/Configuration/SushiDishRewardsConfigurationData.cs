/*
 * Serializable reward tables for dish evaluation, edited as nested data inside a configuration
 * asset. SushiDishRewardsConfigurationData combines an experience table, a money table and
 * per-rating multipliers. The two tables share the same sashimi, nigiri and maki fields, and the
 * money table adds addon rewards. Keyed values are kept as lists of serializable pairs. Every
 * TryGet method scans its list with List.Find, returning the first matching value, or 0 and false
 * when no pair has the key.
 */
using System;
using System.Collections.Generic;
using Configuration;
using Sushi.DishEvaluation;
using UnityEngine;
using LanleTix;

namespace Sushi.Configuration
{
    [Serializable]
    public class SushiDishExpRewards
    {
        [SerializeField, Header("Sashimi")]
        private float sashimiBaseReward;
        [SerializeField, Header("Nigiri")]
        private float nigiriBaseReward;
        [SerializeField]
        private float nigiriWasabiReward;
        [SerializeField, EnumFlag]
        private RequirementType nigiriCheckingMistakesInArt;
        [SerializeField]
        private float nigiriMistakeInArtRewardPenalty;
        [SerializeField, Header("Maki")]
        private List<SushiMakiFloatPair> makiRewardPerSize;
        [SerializeField]
        private float makiWithTempuraProductReward;
        [SerializeField]
        private float makiThermalProcessedProductReward;
        [SerializeField, EnumFlag]
        private RequirementType makiCheckingMistakesInArt;
        [SerializeField]
        private float makiMistakeInArtRewardPenalty;

        #region Properties

        public float SashimiBaseReward => sashimiBaseReward;
        public float NigiriBaseReward => nigiriBaseReward;
        public float NigiriWasabiReward => nigiriWasabiReward;
        public RequirementType NigiriCheckingMistakesInArt => nigiriCheckingMistakesInArt;
        public float NigiriMistakeInArtRewardPenalty => nigiriMistakeInArtRewardPenalty;
        public IReadOnlyList<SushiMakiFloatPair> MakiRewardPerSize => makiRewardPerSize;
        public float MakiWithTempuraProductReward => makiWithTempuraProductReward;
        public float MakiThermalProcessedProductReward => makiThermalProcessedProductReward;
        public RequirementType MakiCheckingMistakesInArt => makiCheckingMistakesInArt;
        public float MakiMistakeInArtRewardPenalty => makiMistakeInArtRewardPenalty;

        #endregion

        /// <summary>
        /// List.Find returns null when no pair has the size, and the null-conditional turns that
        /// into reward 0 and a false result. When two pairs share a size, only the first is ever
        /// returned.
        /// </summary>
        public bool TryGetRewardByMakiSize(MakiSize makiSize, out float reward)
        {
            var rewardData = makiRewardPerSize.Find(x => x.Key == makiSize);
            reward = rewardData?.Value ?? 0f;
            return rewardData != null;
        }
    }

    [Serializable]
    public class SushiDishMoneyRewards
    {
        [SerializeField, Header("Sashimi")]
        private float sashimiBaseReward;
        [SerializeField, Header("Nigiri")]
        private float nigiriBaseReward;
        [SerializeField]
        private float nigiriWasabiReward;
        [EnumFlag]
        [SerializeField]
        private RequirementType nigiriCheckingMistakesInArt;
        [SerializeField]
        private float nigiriMistakeInArtRewardPenalty;
        [SerializeField, Header("Maki")]
        private List<SushiMakiFloatPair> makiRewardPerSize;
        [SerializeField]
        private float makiWithTempuraProductReward;
        [SerializeField]
        private float makiThermalProcessedProductReward;
        [SerializeField]
        [EnumFlag]
        private RequirementType makiCheckingMistakesInArt;
        [SerializeField]
        private float makiMistakeInArtRewardPenalty;
        [SerializeField, Header("Addons")]
        private List<SushiAddonTypeFloatPair> addonTypeRewards;

        #region Properties

        public float SashimiBaseReward => sashimiBaseReward;
        public float NigiriBaseReward => nigiriBaseReward;
        public float NigiriWasabiReward => nigiriWasabiReward;
        public RequirementType NigiriCheckingMistakesInArt => nigiriCheckingMistakesInArt;
        public float NigiriMistakeInArtRewardPenalty => nigiriMistakeInArtRewardPenalty;
        public IReadOnlyList<SushiMakiFloatPair> MakiRewardPerSize => makiRewardPerSize;
        public float MakiWithTempuraProductReward => makiWithTempuraProductReward;
        public float MakiThermalProcessedProductReward => makiThermalProcessedProductReward;
        public RequirementType MakiCheckingMistakesInArt => makiCheckingMistakesInArt;
        public float MakiMistakeInArtRewardPenalty => makiMistakeInArtRewardPenalty;
        public IReadOnlyList<SushiAddonTypeFloatPair> AddonTypeRewards => addonTypeRewards;

        #endregion

        public bool TryGetRewardByMakiSize(MakiSize makiSize, out float reward)
        {
            var rewardData = makiRewardPerSize.Find(x => x.Key == makiSize);
            reward = rewardData?.Value ?? 0f;
            return rewardData != null;
        }

        /// <summary>
        /// Works like TryGetRewardByMakiSize, but over addonTypeRewards. A missing addon type
        /// yields 0 and false, and a repeated addon type yields the first pair's value.
        /// </summary>
        public bool TryGetRewardByAddonType(SushiAddonType addonType, out float reward)
        {
            var rewardData = addonTypeRewards.Find(x => x.Key == addonType);
            reward = rewardData?.Value ?? 0f;
            return rewardData != null;
        }
    }

    /// <summary>
    /// This closed subclass, like the maki and addon pairs below, gives SerializablePair a concrete
    /// non-generic type for the serialized lists in this file.
    /// </summary>
    [Serializable]
    public class SushiDishRatingFloatPair : SerializablePair<DishRating, float>
    {
    }

    [Serializable]
    public class SushiDishRewardsConfigurationData 
    {
        [SerializeField]
        private SushiDishExpRewards expRewards;

        [SerializeField]
        private SushiDishMoneyRewards moneyRewards;

        [SerializeField]
        private List<SushiDishRatingFloatPair> rewardMultipliersByRating;

        #region Properties

        public SushiDishExpRewards ExpRewards => expRewards;
        public SushiDishMoneyRewards MoneyRewards => moneyRewards;
        public IReadOnlyList<SushiDishRatingFloatPair> RewardMultipliersByRating => rewardMultipliersByRating;

        #endregion

        /// <summary>
        /// A missing rating yields multiplier 0, not 1. A caller that ignores the false result and
        /// multiplies by it gets 0, so a reward of 10 would become 0.
        /// </summary>
        public bool TryGetRewardMultiplier(DishRating dishRating, out float multiplier)
        {
            var rewardData = rewardMultipliersByRating.Find(x => x.Key == dishRating);
            multiplier = rewardData?.Value ?? 0f;
            return rewardData != null;
        }
    }

    [Serializable]
    public class SushiMakiFloatPair : SerializablePair<MakiSize, float>
    {
    }

    [Serializable]
    public class SushiAddonTypeFloatPair : SerializablePair<SushiAddonType, float>
    {
    }
}

/*
 * Asset for player progression. It holds the experience needed per level, level-up rewards, fish
 * suppliers, the color and icon of each mastery belt, a lottery weight and reward multiplier per
 * rarity, and the gacha settings. The gacha settings cover a guaranteed-prize coin requirement, an
 * upgrade amount used when no recipe can be unlocked, and rulesets that each pair an unlock-recipe
 * weight with the rarities they allow. The nested classes only store serialized values. The one
 * piece of logic is the belt icon, which is loaded from its asset bundle reference each time it is
 * read.
 */
using AssetBundles;
using Sushi;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiProgressionConfigurationNode", menuName = "Configuration/Sushi/Sushi Progression Configuration Node")]
    public class SushiProgressionConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Serializable]
        public class RarityConfig
        {
            [SerializeField] private Rarity rarity;
            [Tooltip("Affects gacha lottery")]
            [SerializeField] private float chanceWeight = 1;
            [SerializeField] private float rewardMultiplier = 1;

            public Rarity Rarity => rarity;
            public float ChanceWeight => chanceWeight;
            public float RewardMultiplier => rewardMultiplier;
        }

        [Serializable]
        public class MasteryBeltConfig
        {
            [SerializeField] MasteryBelt belt;
            [SerializeField] Color color;
            [SerializeField] AssetBundleAssetReference iconReference;

            public MasteryBelt Belt => belt;
            public Color Color => color;
            /// <summary>
            /// LoadAsset is called on every read and this class keeps no cached sprite, so callers
            /// that need the icon repeatedly can hold on to the result.
            /// </summary>
            public Sprite Icon => iconReference.LoadAsset<Sprite>();
        }

        [Serializable]
        public class GachaRuleset
        {
            /// <summary>
            /// Defaults to 1. Each ruleset also lists the rarities it allows.
            /// </summary>
            [SerializeField] float unlockRecipeWeight = 1;
            [SerializeField] List<Rarity> allowedRarities;

            public float UnlockRecipeWeight => unlockRecipeWeight;
            public List<Rarity> AllowedRarities => allowedRarities;
        }

        [Serializable]
        public class GachaConfig
        {
            /// <summary>
            /// Defaults are a requirement of 10 and an upgrade amount of 2.
            /// </summary>
            [SerializeField] private int guaranteedPrizeCoinsRequirement = 10;
            [Tooltip("If there are no recipes to unlock they will be upgraded by this amount instead.")]
            [SerializeField] private int guaranteedPrizeUpgradeAmount = 2;
            [SerializeField] List<GachaRuleset> rulesets;

            public int GuaranteedPrizeCoinsRequirement => guaranteedPrizeCoinsRequirement;
            public int GuaranteedPrizeUpgradeAmount => guaranteedPrizeUpgradeAmount;
            public List<GachaRuleset> Rulesets => rulesets;
        }

        [SerializeField] List<int> requiredExps;
        [SerializeField] List<LevelUpRewards> levelUpRewards;
        [SerializeField] List<FishSupplier> suppliers;
        /// <summary>
        /// Despite the name, each entry holds a belt's color and its icon reference.
        /// </summary>
        [SerializeField] private List<MasteryBeltConfig> beltColors;
        [SerializeField] private List<RarityConfig> rarityConfigs;
        [SerializeField] GachaConfig gachaConfig;

        public List<int> RequiredExps => requiredExps;
        public List<LevelUpRewards> LevelUpRewards => levelUpRewards;
        public List<FishSupplier> Suppliers => suppliers;

        public List<MasteryBeltConfig> BeltColors => beltColors;
        public List<RarityConfig> RarityConfigs => rarityConfigs;
        /// <summary>
        /// Exposes the whole gachaConfig object under the shorter name Gacha.
        /// </summary>
        public GachaConfig Gacha => gachaConfig;
    }
}

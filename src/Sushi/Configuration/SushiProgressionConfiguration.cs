/*
 * Holds progression data for levels, fish suppliers, mastery belts and rarities, and builds lookup
 * tables once the initialized lists are in place. AfterPropertyAutoInitialize has to run before
 * any lookup, because it fills the private dictionaries and lists. It also sorts the belt configs,
 * rarity configs and suppliers. Level queries index RequiredExps and LevelUpRewards directly by
 * level. Supplier, belt and rarity queries read the built dictionaries or scan the belt-sorted
 * supplier list.
 */
using System;
using System.Collections.Generic;
using Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiProgressionConfigurationNode))]
    public class SushiProgressionConfiguration
    {
        /// <summary>
        /// These collections stay empty until AfterPropertyAutoInitialize fills them, so lookups
        /// made before that find nothing.
        /// </summary>
        private readonly Dictionary<MasteryBelt, SushiProgressionConfigurationNode.MasteryBeltConfig> beltConfigsDict = new();
        private readonly Dictionary<Rarity, SushiProgressionConfigurationNode.RarityConfig> rarityDataMap = new();
        private readonly Dictionary<int, MasteryBelt> beltsBySupplier = new();
        private readonly List<int> fishProductIds = new();
        private readonly List<int> recipesUnlockedByLevelUps = new();

        #region Properties

        [PropertyInitialize]
        public List<FishSupplier> Suppliers { get; set; } = new();
        
        [PropertyInitialize]
        public List<int> RequiredExps { get; set; } = new();
        
        [PropertyInitialize]
        public List<LevelUpRewards> LevelUpRewards { get; set; } = new();
        
        [PropertyInitialize]
        public SushiProgressionConfigurationNode.GachaConfig Gacha { get; set; }

        /// <summary>
        /// The attribute supplies BeltColors as the name to initialize this list from, instead of
        /// the property's own name.
        /// </summary>
        [PropertyInitialize(CustomPropertyName = "BeltColors")]
        public List<SushiProgressionConfigurationNode.MasteryBeltConfig> BeltConfigs { get; set; } = new();

        [PropertyInitialize]
        public List<SushiProgressionConfigurationNode.RarityConfig> RarityConfigs { get; set; } = new();
        
        public IReadOnlyList<int> FishProductIds => fishProductIds;
        public IReadOnlyList<int> RecipesUnlockedByLevelUps => recipesUnlockedByLevelUps;
        /// <summary>
        /// Equals the number of experience thresholds, so with five entries MaxLevel is 5.
        /// </summary>
        public int MaxLevel => RequiredExps.Count;
        public MasteryBelt MaxBelt => MasteryBelt.Black;

        #endregion

        /// <summary>
        /// A second run would append the fish ids again and make beltConfigsDict.Add throw on the
        /// first belt, so this method must run only once.
        /// </summary>
        [AfterPropertyAutoInitialize]
        public void AfterPropertyAutoInitialize()
        {
            foreach (var rarityData in RarityConfigs)
            {
                // TryAdd keeps the first config for each rarity in the original list order,
                // because this loop runs before RarityConfigs is sorted. Later duplicates are
                // ignored.
                rarityDataMap.TryAdd(rarityData.Rarity, rarityData);
            }

            foreach (var supplier in Suppliers)
            {
                // Product ids are collected in the original supplier order, before the suppliers
                // are sorted, and ids repeated across suppliers are kept.
                fishProductIds.AddRange(supplier.UnlockedProductIds);
            }
            
            BeltConfigs.Sort((a, b) => a.Belt.CompareTo(b.Belt));
            RarityConfigs.Sort((a, b) => a.Rarity.CompareTo(b.Rarity));

            foreach (var data in LevelUpRewards)
            {
                // Only levels that award a belt map their unlocked supplier to that belt. TryAdd
                // keeps the first belt given for a supplier.
                if (data.AwardedBelt != MasteryBelt.None)
                {
                    beltsBySupplier.TryAdd(data.UnlockedSupplierId, data.AwardedBelt);
                }
                
                recipesUnlockedByLevelUps.AddRangeDistinct(data.UnlockedRecipes);
            }

            // Orders suppliers by belt. Any supplier without a belt is ordered as MasteryBelt.None,
            // and List.Sort is not stable, so the relative order of suppliers with equal belts is not kept.
            Suppliers.Sort((a, b) =>
            {
                // This comparison reads beltsBySupplier, so the sort must come after the
                // LevelUpRewards loop that fills it.
                var beltA = TryGetBeltBySupplier(a.Id, out var foundA) ? foundA : MasteryBelt.None;
                var beltB = TryGetBeltBySupplier(b.Id, out var foundB) ? foundB : MasteryBelt.None;
                return beltA.CompareTo(beltB);
            });

            BeltConfigs.Sort((x, y) => ((int)x.Belt).CompareTo((int) y.Belt));
            foreach (var beltConfig in BeltConfigs)
            {
                // Dictionary.Add throws ArgumentException if two belt configs share a belt, unlike
                // the TryAdd calls above.
                beltConfigsDict.Add(beltConfig.Belt, beltConfig);
            }
        }

        /// <summary>
        /// Levels are 1-based here, so level 1 reads LevelUpRewards[0]. Level 0, negative levels
        /// and levels above the list count return false with null.
        /// </summary>
        public bool TryGetRewards(int level, out LevelUpRewards levelUpRewards)
        {
            int index = level - 1;
            if (index >= 0 && LevelUpRewards.Count > index)
            {
                levelUpRewards = LevelUpRewards[index];
                return true;
            }

            levelUpRewards = null;
            return false;
        }

        /// <summary>
        /// Uses the level itself as the index, so level 0 reads RequiredExps[0]. With three
        /// entries, levels 0 to 2 succeed, and level 3, which equals MaxLevel, returns false with
        /// 0.
        /// </summary>
        public bool TryGetRequiredExpForNext(int level, out int exp)
        {
            int index = level;
            if (index >= 0 && RequiredExps.Count > index)
            {
                exp = RequiredExps[index];
                return true;
            }

            exp = 0;
            return false;
        }

        public bool TryGetSupplier(int supplierId, out FishSupplier fishSupplier)
        {
            fishSupplier = Suppliers.Find(x => x.Id == supplierId);
            return fishSupplier != null;
        }

        /// <summary>
        /// Returns the first supplier, in belt-sorted order, whose unlocked products contain the
        /// fish id, or null and false when none does.
        /// </summary>
        public bool TryGetSupplierByFish(int fishId, out FishSupplier fishSupplier)
        {
            fishSupplier = Suppliers.Find(x => x.UnlockedProductIds.Contains(fishId));
            return fishSupplier != null;
        }

        public bool TryGetBeltBySupplier(int supplierId, out MasteryBelt belt)
        {
            return beltsBySupplier.TryGetValue(supplierId, out belt);
        }

        /// <summary>
        /// An unknown belt yields default(Color), with all four channels 0, which is transparent
        /// black.
        /// </summary>
        public Color GetBeltColor(MasteryBelt belt)
        {
            if (beltConfigsDict.TryGetValue(belt, out var data))
            {
                return data.Color;
            }

            return default(Color);
        }
        
        public Sprite GetBeltIcon(MasteryBelt belt)
        {
            if (beltConfigsDict.TryGetValue(belt, out var data))
            {
                return data.Icon;
            }

            return null;
        }

        public bool TryGetRarityConfig(Rarity rarity, out SushiProgressionConfigurationNode.RarityConfig rarityConfig)
        {
            return rarityDataMap.TryGetValue(rarity, out rarityConfig);
        }
    }
}

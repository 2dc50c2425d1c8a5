/*
 * Serializable rewards granted by one level-up: perk and gacha points, a belt, and ids of extra
 * products, recipes and a supplier to unlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sushi
{
    [Serializable]
    public class LevelUpRewards
    {
        /// <summary>
        /// Both point counts default to 1 for new entries, while unlockedSupplierId defaults to -1.
        /// </summary>
        [SerializeField] private int perkPoints = 1;
        [SerializeField] private int gachaPoints = 1;
        [SerializeField] private MasteryBelt awardedBelt;
        [Tooltip("Fish products should be specified in supplier configuration!")]
        [SerializeField] private List<int> unlockedAdditionalProducts;
        [Tooltip("Recipe will unlock all required products.")]
        [SerializeField] private List<int> unlockedRecipes;
        [SerializeField] private int unlockedSupplierId = -1;

        public int PerkPoints => perkPoints;
        public int GachaPoints => gachaPoints;
        public MasteryBelt AwardedBelt => awardedBelt;
        public int UnlockedSupplierId => unlockedSupplierId;
        public List<int> UnlockedAdditionalProducts => unlockedAdditionalProducts;
        public List<int> UnlockedRecipes => unlockedRecipes;
    }
}

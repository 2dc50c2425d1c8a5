/*
 * Editor asset holding Shelter farm settings: tuning values for specific boosters, display and
 * quantity data per booster type, and the list of seedling ids. Everything is exposed read-only.
 * Field defaults apply only to newly created assets, because values already serialized in an asset
 * take precedence over them.
 */
namespace Configuration
{
    using System;
    using System.Collections.Generic;
    using Shelter;
    using UnityEngine;

    /// <summary>
    /// Shelter farm configuration node class. (For holding shelter farm configuration data).
    /// </summary>
    [CreateAssetMenu(fileName = "ShelterFarmConfigurationNode", menuName = "Configuration/Shelter/Farm Configuration Node")]
    public class ShelterFarmConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Header("Boosters")]
        [SerializeField] private float countMultiplierAfterUseX25 = 1.5f;
        [SerializeField] private float addedChanceToSpawnMonsterX25 = 0.25f;
        [SerializeField] private float addedChanceToSpawnMonsterB17 = 0.25f;
        /// <summary>
        /// With the defaults, 120 seconds of cooking and 30 seconds to take the item out.
        /// </summary>
        [SerializeField] private float cookingTimeC60 = 120;  //// in seconds, 2 min
        [SerializeField] private float timeToTakeOutC60 = 30;  //// in seconds, 0.5 min

        [Header("Boosters")]
        [SerializeField] private List<BoosterData> boostersData;

        [Header("Seedlings")]
        [SerializeField] private List<int> seedlingIds;

        public float CountMultiplierAfterUseX25 => this.countMultiplierAfterUseX25;
        public float AddedChanceToSpawnMonsterX25 => this.addedChanceToSpawnMonsterX25;
        public float AddedChanceToSpawnMonsterB17 => this.addedChanceToSpawnMonsterB17;
        public float CookingTimeC60 => this.cookingTimeC60;
        public float TimeToTakeOutC60 => this.timeToTakeOutC60;
        public IReadOnlyList<BoosterData> BoostersData => this.boostersData;
        public IReadOnlyList<int> SeedlingIds => this.seedlingIds;

        /// <summary>
        /// A struct, so an entry read from BoostersData is a copy, and changing it does not alter
        /// the list.
        /// </summary>
        [Serializable]
        public struct BoosterData
        {
            public Booster.Types type;
            public Sprite icon;
            public string nameLocalizationKey;
            public string descriptionLocalizationKey;
            public int boosterQuantity;
            public int boosterPourQuantity;
            public string shortDescriptionLocalizationKey;
        }
    }
}


/*
 * Exposes farm settings as read-only float values plus lists of seedling ids and booster entries.
 * Each property is marked with PropertyInitialize and has a private setter, so only the class
 * itself or reflection can assign it. The class attribute names ShelterFarmConfigurationNode as
 * the default source type.
 */
using System.Collections.Generic;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterFarmConfigurationNode))]
    public class ShelterFarmConfiguration
    {
        [PropertyInitialize]
        public float CountMultiplierAfterUseX25 { get; private set; }

        [PropertyInitialize]
        public float AddedChanceToSpawnMonsterX25 { get; private set; }

        [PropertyInitialize]
        public float AddedChanceToSpawnMonsterB17 { get; private set; }

        [PropertyInitialize]
        public float CookingTimeC60 { get; private set; }

        [PropertyInitialize]
        public float TimeToTakeOutC60 { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<int> SeedlingIds { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ShelterFarmConfigurationNode.BoosterData> BoostersData { get; private set; }
    }
}

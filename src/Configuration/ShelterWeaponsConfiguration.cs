/*
 * Exposes the list of weapon data cells, marked for property initialization, with
 * ShelterWeaponsConfigurationNode as the default source type.
 */
using System.Collections.Generic;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterWeaponsConfigurationNode))]
    public class ShelterWeaponsConfiguration
    {
        [PropertyInitialize]
        public List<ShelterWeaponsConfigurationNode.WeaponDataCell> WeaponsDataCells { get; private set; }
    }
}

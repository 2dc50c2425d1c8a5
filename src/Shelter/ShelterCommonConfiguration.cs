/*
 * Groups the shelter-wide settings: the endgame scene name plus time, checkout and parcel data.
 * Each property is marked for initialisation by the configuration system, with
 * ShelterConfigurationNode as the default source type.
 */
using UnityEngine;

namespace Shelter
{
    [Configuration.PropertyInitializeDefaultType(typeof(Configuration.ShelterConfigurationNode))]
    public class ShelterCommonConfiguration
    {
        [Configuration.PropertyInitialize]
        public string EndgameSceneName { get; private set; }
        
        [Configuration.PropertyInitialize]
        public ShelterTimeConfigurationData TimeData { get; private set; }
        
        [Configuration.PropertyInitialize]
        public ShelterCheckoutConfigurationData CheckoutData { get; private set; }

        [Configuration.PropertyInitialize]
        public ShelterParcelsConfigurationData ParcelsData { get; private set; }
    }
}

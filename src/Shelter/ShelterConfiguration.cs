/*
 * Acts as the root configuration for the shelter mode. Each property is marked for the
 * configuration subsystem to create and fill, giving one configuration per area: common settings,
 * factions, products, farm, mutants, tutorial, outdoors, weapons, NPCs, lore, impact particles,
 * fast-delivery products, toasts and UI. Properties have private setters, so they are not assigned
 * from outside the class.
 */
using UnityEngine;

namespace Shelter
{
    using Configuration;
    
    public class ShelterConfiguration : ConfigurationsSubsystemBase
    {
        [Configuration]
        [CreateInstance]
        public ShelterCommonConfiguration Common { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterFactionsConfiguration Factions { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterProductsConfiguration Products { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterFarmConfiguration Farm { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterMutantsConfiguration Mutants { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterTutorialConfiguration Tutorial { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterOutdoorsConfiguration Outdoors { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterWeaponsConfiguration Weapons { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterNPCConfiguration NPC { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterLoreConfiguration Lore { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterImpactParticlesConfiguration ImpactParticles { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterFastDeliveryProductsConfiguration CustomFastDeliveryProducts { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterMainMessageToastsConfiguration ToastsConfiguration { get; private set; }
        [Configuration]
        [CreateInstance]
        public ShelterUIConfiguration UI { get; private set; }

        /// <summary>
        /// Does no setup of its own and only hands the node collection to
        /// ConfigurationsSubsystemBase.
        /// </summary>
        public ShelterConfiguration(ConfigurationNodesCollection configurationNodesCollection) : base(configurationNodesCollection) 
        {}
    }
}

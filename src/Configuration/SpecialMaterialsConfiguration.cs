/*
 * Holds two hologram materials that property initialization fills from a
 * SpecialMaterialsConfigurationNode. Their RequireIsNotDefault marks make
 * RequireIsNotDefaultValidator report either one that is still null.
 */
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SpecialMaterialsConfigurationNode))]
    public class SpecialMaterialsConfiguration
    {
        [PropertyInitialize, RequireIsNotDefault]
        public Material GreenHologramMaterial
        {
            get;
            private set;
        }
        [PropertyInitialize, RequireIsNotDefault]
        public Material RedHologramMaterial
        {
            get;
            private set;
        }
    }
}

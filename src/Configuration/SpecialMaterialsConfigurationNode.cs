/*
 * Holds two Material references on a configuration asset; the getters add a Material suffix to the
 * field names greenHologram and redHologram.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "GameShopConfigurationNode", menuName = "Configuration/Special Materials Configuration Node")]
    public class SpecialMaterialsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] 
        private Material greenHologram = null;

        [SerializeField] 
        private Material redHologram = null;

        public Material GreenHologramMaterial => greenHologram;

        public Material RedHologramMaterial => redHologram;
    }
}

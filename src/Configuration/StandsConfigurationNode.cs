/*
 * Stores four float values and a list of virtual product sphere templates on a configuration
 * asset. The values are exposed through getters with no clamping, so zero or negative entries pass
 * through unchanged. The template list is returned by reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
     [CreateAssetMenu(menuName = "Configuration/Stands Configuration Node", fileName = "StandsConfigurationNode.asset")]
    public class StandsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private float maxAccelerator;

        [SerializeField]
        private float startSimTickTime;

        [SerializeField]
        private float simTickTimeMod;

        [SerializeField]
        private float simTickTimeMultipler;

        [SerializeField]
        private List<StandsConfiguration.VirtualProductSphereDataCell> virtualProductSphereTemplates = null;

        public float MaxAccelerator => maxAccelerator;
        public float StartSimTickTime => startSimTickTime;
        public float SimTickTimeMod => simTickTimeMod;
        public float SimTickTimeMultipler => simTickTimeMultipler;
        public List<StandsConfiguration.VirtualProductSphereDataCell> VirtualProductSphereTemplates => virtualProductSphereTemplates;
    }
}

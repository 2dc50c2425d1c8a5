/*
 * Holds the stand simulation timing values and the virtual product sphere templates, each filled
 * by property initialization from a StandsConfigurationNode. The nested cell type pairs a sphere
 * prefab with the sphere type it stands for.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType((typeof(StandsConfigurationNode)))]
    public class StandsConfiguration
    {
        [PropertyInitialize]
        public float MaxAccelerator
        {
            get;
            private set;
        }
        [PropertyInitialize]
        public float StartSimTickTime
        {
            get;
            private set;
        }
        [PropertyInitialize]
        public float SimTickTimeMod
        {
            get;
            private set;
        }
        [PropertyInitialize]
        public float SimTickTimeMultipler
        {
            get;
            private set;
        }
        [PropertyInitialize]
        public List<VirtualProductSphereDataCell> VirtualProductSphereTemplates
        {
            get;
            private set;
        }

        /// <summary>
        /// Serializable so the templates can be set up in the inspector; both values are read-only
        /// from code.
        /// </summary>
        [System.Serializable]
        public class VirtualProductSphereDataCell
        {
            public GameObject VirtualSpherePrefab
            {
                get { return virtualSpherePrefab; }
            }
            public VirtualSphereTypes VirtualSphereType
            {
                get { return virtualSphereType; }
            }

            [SerializeField]
            private GameObject virtualSpherePrefab;
            [SerializeField]
            private VirtualSphereTypes virtualSphereType;

            /// <summary>
            /// Each template tags its prefab with one of these three kinds.
            /// </summary>
            public enum VirtualSphereTypes
            {
                Default,
                Pipette,
                Spices,
            }
        }
    }
}

/*
 * Serializes the three boxes used by the outdoors bounds check, each as a min and max pair per
 * axis, and exposes them through read-only properties.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ShelterOutdoorsConfigurationNode", menuName = "Configuration/Shelter/Shelter Outdoors Configuration")]
    public class ShelterOutdoorsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private Bounds3D shackBounds;
        public Bounds3D ShackBounds => shackBounds;

        [SerializeField]
        private Bounds3D undergroundBounds;
        public Bounds3D UndergroundBounds => undergroundBounds;

        [SerializeField]
        private Bounds3D satelliteBounds;
        public Bounds3D SatelliteBounds => satelliteBounds;

        [System.Serializable]
        public class Bounds3D
        {
            public Bounds boundsX;
            public Bounds boundsY;
            public Bounds boundsZ;
        }

        /// <summary>
        /// Inside this class the name Bounds refers to this nested type, not UnityEngine.Bounds.
        /// The containment check in ShelterOutdoorsConfiguration accepts min and max in either
        /// order.
        /// </summary>
        [System.Serializable]
        public class Bounds
        {
            public float minBounds;
            public float maxBounds;
        }
    }
}

/*
 * Keeps three axis-aligned boxes, for the shack, the underground and the satellite, and tests
 * whether a world position lies strictly inside any of them.
 */
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterOutdoorsConfigurationNode))]
    public class ShelterOutdoorsConfiguration
    {
        [PropertyInitialize]
        public ShelterOutdoorsConfigurationNode.Bounds3D ShackBounds { get; private set; }

        [PropertyInitialize]
        public ShelterOutdoorsConfigurationNode.Bounds3D UndergroundBounds { get; private set; }

        [PropertyInitialize]
        public ShelterOutdoorsConfigurationNode.Bounds3D SatelliteBounds { get; private set; }

        public bool IsInsideBounds(Vector3 targetPosition)
        {
            // On each axis, (p - min) * (max - p) is positive only when p lies strictly between
            // the two limits, whichever limit is larger. With min 0 and max 10, p = 5 gives 25
            // (inside), while p = 0 gives 0 and p = 12 gives -24 (both outside). Equal limits
            // never contain a point.
            bool isInsideShack =
                (targetPosition.x - ShackBounds.boundsX.minBounds) * (ShackBounds.boundsX.maxBounds - targetPosition.x) > 0 &&
                (targetPosition.y - ShackBounds.boundsY.minBounds) * (ShackBounds.boundsY.maxBounds - targetPosition.y) > 0 &&
                (targetPosition.z - ShackBounds.boundsZ.minBounds) * (ShackBounds.boundsZ.maxBounds - targetPosition.z) > 0;

            bool isInsideUnderground =
                (targetPosition.x - UndergroundBounds.boundsX.minBounds) * (UndergroundBounds.boundsX.maxBounds - targetPosition.x) > 0 &&
                (targetPosition.y - UndergroundBounds.boundsY.minBounds) * (UndergroundBounds.boundsY.maxBounds - targetPosition.y) > 0 &&
                (targetPosition.z - UndergroundBounds.boundsZ.minBounds) * (UndergroundBounds.boundsZ.maxBounds - targetPosition.z) > 0;

            bool isInsideSatellite =
                (targetPosition.x - SatelliteBounds.boundsX.minBounds) * (SatelliteBounds.boundsX.maxBounds - targetPosition.x) > 0 &&
                (targetPosition.y - SatelliteBounds.boundsY.minBounds) * (SatelliteBounds.boundsY.maxBounds - targetPosition.y) > 0 &&
                (targetPosition.z - SatelliteBounds.boundsZ.minBounds) * (SatelliteBounds.boundsZ.maxBounds - targetPosition.z) > 0;

            // All three boxes are evaluated before they are combined, and a point inside any one
            // of them counts as inside.
            return isInsideShack || isInsideUnderground || isInsideSatellite;
        }
    }
}

/*
 * Holds the per-surface particle data cells, filled through a PropertyInitialize attribute.
 */
using System.Collections.Generic;
using Configuration;

namespace Shelter
{
    [PropertyInitializeDefaultType(typeof(ShelterImpactParticlesConfigurationNode))]
    public class ShelterImpactParticlesConfiguration
    {
        [PropertyInitialize]
        public List<ShelterImpactParticlesConfigurationNode.SurfaceDataCell> SurfaceDataCells { get; private set; }
    }
}

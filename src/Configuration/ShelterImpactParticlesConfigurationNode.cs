/*
 * Editor asset that maps shootable surface types to what is spawned on a hit: a particle prefab, a
 * decal prefab, a sound name and the decal's lifetime. The property returns the serialized list
 * itself. Nothing here prevents two cells from sharing a surface type.
 */
namespace Configuration
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Shelter impact particles configuration node class. (For holding configuration of particles which appears when projectile hits the target).
    /// </summary>
    [CreateAssetMenu(fileName = "ShelterImpactParticlesConfigurationNode", menuName = "Configuration/Shelter/Impact Particles Configuration Node")]
    public class ShelterImpactParticlesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private List<SurfaceDataCell> surfaceDataCells;

        public List<SurfaceDataCell> SurfaceDataCells => this.surfaceDataCells;

        [Serializable]
        public class SurfaceDataCell
        {
            [SerializeField] private ShootableComponent.SurfaceType surfaceType;
            [SerializeField] private GameObject targetParticles;
            [SerializeField] private GameObject targetDecal;
            [SerializeField] private string soundName;

            /// <summary>
            /// 5.0 unless set otherwise in the asset.
            /// </summary>
            [SerializeField] float decalDestroyTime = 5.0f;

            public ShootableComponent.SurfaceType SurfaceType => this.surfaceType;
            public GameObject TargetParticles => this.targetParticles;
            public GameObject TargetDecal => this.targetDecal;
            public string SoundName => this.soundName;
            public float DecalDestroyTime => this.decalDestroyTime;
        }
    }
}

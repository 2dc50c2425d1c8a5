/*
 * Emits single particles at random points inside a circle around circleCenterPosition, keeping
 * only points that lie above one of the mask colliders. SetSpawnMaskColliders supplies the mask,
 * and SpawnParticles tries one point per requested particle and counts the emissions that
 * succeeded. Each accepted point goes either to every target system or to one system picked at
 * random.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class ParticleSystemCircleVolumeSpawner : MonoBehaviour
    {
        #region Properties
        [SerializeField] private List<ParticleSystem> targetParticleSystems;
        [SerializeField] private bool divideParticlesPerSystems;
        [SerializeField] private Transform circleCenterPosition;
        [SerializeField] private float spawnCheckAdditionalYOffset;
        [SerializeField] private int colliderSpawnMaximumCheckCount;
        [SerializeField] private bool allowSpawnWithoutCheck;

        private List<ParticleSystem> TargetParticleSystems => targetParticleSystems;
        private Transform CircleCenterPosition => circleCenterPosition;
        private float SpawnCheckAdditionalYOffset => spawnCheckAdditionalYOffset;
        private int ColliderSpawnMaximumCheckCount => colliderSpawnMaximumCheckCount;
        private bool AllowSpawnWithoutCheck => allowSpawnWithoutCheck;

        /// <summary>
        /// Starts as an empty list and is refilled in place, so with an empty mask no position
        /// passes the collider test.
        /// </summary>
        private List<Collider> SpawnMaskColliders { get; set; } = new List<Collider>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces the mask with a copy of the given colliders' references rather than keeping the
        /// caller's list.
        /// </summary>
        public void SetSpawnMaskColliders(List<Collider> colliders)
        {
            SpawnMaskColliders.Clear();
            SpawnMaskColliders.AddRange(colliders);
        }

        /// <summary>
        /// Returns how many particles were emitted, which can be fewer than amount when a point
        /// finds no collider within its allowed attempts.
        /// </summary>
        public int SpawnParticles(int amount, float circleRadius)
        {
            int spawnedParticles = 0;

            for (int i = 0; i < amount; i++)
            {
                Vector3 spawnPosition = Vector3.zero;

                if (TryGetRandomSpawnPosition(circleRadius, out spawnPosition))
                {
                    ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                    emitParams.position = spawnPosition;
                    EmitParticle(emitParams);
                    spawnedParticles++;
                }
            }

            return spawnedParticles;
        }
        #endregion

        #region Spawn Position Methods
        /// <summary>
        /// Tries up to ColliderSpawnMaximumCheckCount random points and accepts the first one above
        /// a mask collider; zero or negative counts always fail. The unchecked path applies only
        /// when the mask is null.
        /// </summary>
        private bool TryGetRandomSpawnPosition(float circleRadius, out Vector3 position)
        {
            position = Vector3.zero;

            if(SpawnMaskColliders == null && AllowSpawnWithoutCheck)
            {
                position = GetCircleRandomSpawnPosition(circleRadius);

                return true;
            }

            if (SpawnMaskColliders != null)
            {
                for (int i = ColliderSpawnMaximumCheckCount; i > 0; i--)
                {
                    position = GetCircleRandomSpawnPosition(circleRadius);
                    if (IsSpawnPositionIntersectCollider(position))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The square root of a uniform random number spreads the points evenly over the disc's
        /// area instead of crowding the centre. The point lies in the local XY plane of the centre
        /// transform and is converted to world space.
        /// </summary>
        private Vector3 GetCircleRandomSpawnPosition(float circleRadius)
        {
            float newRadious = circleRadius * Mathf.Sqrt(Random.Range(0f, 1f));
            float randomAngle = Random.Range(0f, 2 * Mathf.PI);

            Vector3 spawnLocalPosition = Vector3.zero;
            spawnLocalPosition.x = newRadious * Mathf.Cos(randomAngle);
            spawnLocalPosition.y = newRadious * Mathf.Sin(randomAngle);

            return circleCenterPosition.TransformPoint(spawnLocalPosition);
        }

        /// <summary>
        /// Casts a downward ray from SpawnCheckAdditionalYOffset above the point and accepts it if
        /// any mask collider is hit.
        /// </summary>
        private bool IsSpawnPositionIntersectCollider(Vector3 position)
        {
            Ray ray;

            foreach (Collider coll in SpawnMaskColliders)
            {
                ray = new Ray(position + Vector3.up * SpawnCheckAdditionalYOffset, Vector3.down);
                RaycastHit hit;
                if (coll.Raycast(ray, out hit, float.MaxValue))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Emit Particle Methods
        /// <summary>
        /// When divideParticlesPerSystems is false, every target system emits one particle at the
        /// point; otherwise a single random system does.
        /// </summary>
        private void EmitParticle(ParticleSystem.EmitParams emitParams)
        {
            if (divideParticlesPerSystems == false)
            {
                foreach (ParticleSystem ps in TargetParticleSystems)
                { 
                    ps.Emit(emitParams, 1);
                }
            }
            else
            {
                TargetParticleSystems.RandomElement().Emit(emitParams, 1);
            }
        }
        #endregion
    }
}

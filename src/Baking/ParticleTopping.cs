/*
 * Turns particle collisions into toppings on whatever object holds an IToppingHolder above the hit
 * collider. Setup or SetupBaking sets the topping ID and amount before collisions arrive. Each
 * collision adds VolumeToAdd, which is the volume of the baking stats portion once SetupBaking has
 * found stats, and the custom volume otherwise. Physical toppings are placed at the closest point
 * on the holder's mask collider with a random spin around the surface normal; virtual ones only
 * add the amount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class ParticleTopping : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystemCircleVolumeSpawner particlesSpawner;
        [SerializeField]
        private bool isPhysicalTopping;
        [SerializeField]
        private float physicalToppingAdditionalUpOffset;
        [SerializeField]
        private Vector3 physicalToppingScale = Vector3.one;
        [SerializeField]
        private Vector3 physicalToppingLocalSpaceUpVector = Vector3.up;
        [SerializeField]
        private ParticleSystem selfParticleSystem;

        private float volume;

        private List<ParticleCollisionEvent> CollisionEvents { get; set; } = new List<ParticleCollisionEvent>();

        public ParticleSystemCircleVolumeSpawner ParticlesSpawner => particlesSpawner;

        public int ToppingID { get; private set; }

        public float GramsPerInstance { get; private set; }

        private bool IsPhysicalTopping => isPhysicalTopping;

        private ParticleSystem SelfParticleSystem => selfParticleSystem;

        private Vector3 PhysicalToppingScale => physicalToppingScale;

        private Vector3 PhysicalToppingLocalSpaceUpVector => physicalToppingLocalSpaceUpVector;

        private float VolumeToAdd => InstanceBakingProductStats != null ? InstanceBakingProductStats.Volume : volume;

        private BakingProductStats InstanceBakingProductStats { get; set; }

        public void Setup(int toppingID, float gramsPerInstance, float customVolume = 0f)
        {
            this.ToppingID = toppingID;
            this.GramsPerInstance = gramsPerInstance;
            this.volume = customVolume;
        }

        public void SetupBaking(int toppingID, float gramsPerInstance, float intensity = 1f)
        {
            Setup(toppingID, gramsPerInstance, 0f);

            BakingProductStats bakingProductStats = BakingProductStats.GetBakingProductStats(ToppingID, 1f);
            if (bakingProductStats != null)
            {
                // The portion factor is grams per instance over the stats' weight, scaled by
                // intensity: 2 grams against a weight of 200 at intensity 1 gives 0.01.
                InstanceBakingProductStats = BakingProductStats.BakingProductStatsPortion(bakingProductStats, GramsPerInstance / bakingProductStats.Weight * intensity);
            }
            else
            {
                // An ID with no baking stats marks the instance unset, with -1 and zero grams.
                ToppingID = -1;
                GramsPerInstance = 0f;
            }
        }

        private void OnParticleCollision(GameObject other)
        {
            // The list is reused between calls, so it is cleared before GetCollisionEvents fills
            // it for this collider.
            CollisionEvents.Clear();
            SelfParticleSystem.GetCollisionEvents(other, CollisionEvents);
            foreach (ParticleCollisionEvent particleCollisionEvent in CollisionEvents)
            {
                Collider particleCollider = particleCollisionEvent.colliderComponent as Collider;
                // Events without a collider component are skipped, as are hits with no
                // IToppingHolder among the parents.
                if (particleCollisionEvent.colliderComponent == null)
                    continue;

                IToppingHolder toppingHolder = particleCollisionEvent.colliderComponent.GetComponentInParent<IToppingHolder>();
                if (toppingHolder == null)
                    continue;

                if (IsPhysicalTopping)
                {
                    // A mask collider from an IDecorationMask in the parents is preferred;
                    // otherwise the hit component's own collider is used.
                    Collider maskCollider = particleCollisionEvent.colliderComponent.GetComponentInParent<IDecorationMask>()?.MaskCollider ?? particleCollisionEvent.colliderComponent.GetComponent<Collider>();
                    AddPhysicalTopping(toppingHolder, particleCollisionEvent, maskCollider);
                }
                else
                {
                    AddVirtualTopping(toppingHolder);
                }
            }
        }

        private void AddVirtualTopping(IToppingHolder toppingHolder)
        {
            toppingHolder.AddVirtualTopping(ToppingID, VolumeToAdd);
        }

        private void AddPhysicalTopping(IToppingHolder toppingHolder, ParticleCollisionEvent particleCollisionEvent, Collider maskCollider)
        {
            Vector3 intersection = particleCollisionEvent.intersection;
            // A random direction perpendicular to the normal sets the heading. The configured
            // local up is turned into the frame whose forward is that direction and whose up is
            // the normal, which gives the topping's final up.
            Vector3 planeVector = GetRandomPlaneUnitVector(particleCollisionEvent.normal);
            Vector3 upVector = Quaternion.LookRotation(planeVector, particleCollisionEvent.normal) * PhysicalToppingLocalSpaceUpVector;
            Quaternion rotation = Quaternion.LookRotation(planeVector, upVector);
            // Snaps the hit point onto the mask collider, then lifts it along world up by the
            // extra offset.
            Vector3 position = Physics.ClosestPoint(intersection, maskCollider, maskCollider.transform.position, maskCollider.transform.rotation);
            position += Vector3.up * physicalToppingAdditionalUpOffset;
            toppingHolder.AddPhysicalTopping(ToppingID, VolumeToAdd, position, rotation, PhysicalToppingScale);
        }

        private Vector3 GetRandomPlaneUnitVector(Vector3 normal)
        {
            // The cross product with the normal lies in the surface plane.
            return Vector3.Cross(normal, GetRandomUnitVector()).normalized;
        }

        private Vector3 GetRandomUnitVector()
        {
            // Takes a random point in a cube and normalizes it to unit length.
            return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
        }
    }
}

/*
 * Each frame, sphere-casts downward with the tool's spawn area size as radius and collects the
 * mask collider of every ToppingMask found on or above a hit collider. ToppingDecorationTool hands
 * this list to the particle spawner when spawning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class ToppingDecorationToolSensor : MonoBehaviour
    {
        [SerializeField] private float toppingMaskColliderRayLength               = 0.0f;
        [SerializeField] private LayerMask toppingMaskColliderLayerMask           = new LayerMask();
        [SerializeField] private Transform toppingMaskColliderRaycastTransform    = null;

        public float SpawnAreaSize { get; set; } = 0.0f;

        public List<Collider> CurrentToppingMaskColliders { get; private set; } = new List<Collider>();

        protected float ToppingMaskColliderRayLength => toppingMaskColliderRayLength;
        protected LayerMask ToppingMaskColliderLayerMask => toppingMaskColliderLayerMask;
        protected Transform ToppingMaskColliderRaycastTransform => toppingMaskColliderRaycastTransform;

        /// <summary>
        /// Fixed buffer of 100 hits; extra hits beyond that are dropped by the non-alloc cast.
        /// </summary>
        protected RaycastHit[] hits = new RaycastHit[100];

        protected virtual void Update()
        {
            UpdateToppingMaskColliders();
        }

        protected virtual void UpdateToppingMaskColliders()
        {
            // The list is rebuilt every frame, and one mask hit through several colliders is added
            // once per hit.
            CurrentToppingMaskColliders.Clear();

            // The origin is raised by half the radius; for example, size 0.2 starts the cast 0.1
            // above the raycast transform.
            Ray castRay = new Ray(ToppingMaskColliderRaycastTransform.position + Vector3.up * SpawnAreaSize * 0.5f, Vector3.down);
            int hitsCount = Physics.SphereCastNonAlloc(castRay, SpawnAreaSize, hits, ToppingMaskColliderRayLength, ToppingMaskColliderLayerMask);

            for(int i = 0; i < hitsCount; ++i)
            {
                ToppingMask foundToppingMask = hits[i].collider.GetComponentInParent<ToppingMask>();
                if (foundToppingMask != null)
                {
                    CurrentToppingMaskColliders.Add(foundToppingMask.MaskCollider);
                }
            }
        }
    }
}

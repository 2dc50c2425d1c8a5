/*
 * Swaps this product part's mesh to match its quantity, choosing from a list of quantity
 * thresholds set in the inspector. Start calls Refresh once, and Refresh can be called again
 * whenever the quantity changes. Refresh asks TryFindRecordIndexToUse for a record. Only when the
 * chosen index differs from the one already applied does it push the record's mesh to the
 * renderer, the paint data, the listed mesh colliders, the prediction colliders and the container
 * trigger box. It then rebuilds the part mesh, textures and bounds. Left clicks are ignored while
 * the owning container is in checkout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class BlobProductPart : ProductPart
    {
        public override void OnLeftClick()
        {
            if (Owner is Container container && container.containerInCheckout)
            {
                //can't be clicked while the container is in checkout
                return;
            }
            
            base.OnLeftClick();
        }

        [Header("Blob")]
        [SerializeField]
        private BlobProductSettings settings;
        [SerializeField]
        private List<SetupRecord> setupRecords;
        [SerializeField]
        private List<MeshCollider> meshCollidersToUpdate;
        [SerializeField]
        private BoxCollider containerTriggerBoxCollider;
        [SerializeField]
        private PaintData paintData;

        public BlobProductSettings Settings => settings;
        public IReadOnlyList<SetupRecord> SetupRecords => setupRecords;

        /// <summary>
        /// -1 means no record has been applied yet, so the first Refresh with any record always
        /// applies it.
        /// </summary>
        private int currentIndex = -1;
        public int CurrentSetupIndex => currentIndex;

        protected override void Start()
        {
            base.Start();

            Refresh();
        }

        public void Refresh()
        {
            // Returning when the index is unchanged lets Refresh be called freely without
            // rebuilding the mesh each time.
            if (!TryFindRecordIndexToUse(out int index) || index == currentIndex)
            {
                return;
            }
            currentIndex = index;

            SetupRecord record = SetupRecords[currentIndex];

            // A mesh filter takes priority; a skinned mesh renderer is the fallback. With neither,
            // the method stops before any collider or bounds is touched.
            if (meshFilter != null)
            {
                meshFilter.sharedMesh = record.Mesh;
            }
            else if (myRenderer is SkinnedMeshRenderer skinnedMeshRenderer)
            {
                skinnedMeshRenderer.sharedMesh = record.Mesh;
            }
            else
            {
                Debug.LogError("Missing mesh renderer!");
                return;
            }

            paintData.Mesh = record.Mesh;

            foreach (MeshCollider collider in meshCollidersToUpdate)
            {
                collider.sharedMesh = record.Mesh;
            }

            foreach (MeshCollider collider in PhysicsController.CPController.PredictionColliders)
            {
                collider.sharedMesh = record.Mesh;
            }

            // The trigger box is sized to the mesh's own bounds, so it follows the chosen mesh in
            // the part's local space.
            containerTriggerBoxCollider.center = record.Mesh.bounds.center;
            containerTriggerBoxCollider.size = record.Mesh.bounds.size;

            // Set before SetupPartMesh, which runs next, so that call sees the flag.
            createMeshInstance = true;

            SetupPartMesh();
            BlendTextures();
            UpdateBounds();
        }

        /// <summary>
        /// Scans records in list order and keeps the last one whose Quantity is below the current
        /// quantity, stopping at the first one at or above it, so it relies on records sorted by
        /// ascending Quantity. With thresholds 0, 10, 20 and quantity 15, index ends at 1. With
        /// quantity 10, the scan stops at record 1 and index stays 0. If the quantity is at or
        /// under the first threshold, record 0 is used. It returns false only for an empty list.
        /// </summary>
        private bool TryFindRecordIndexToUse(out int index)
        {
            index = SetupRecords.Count > 0 ? 0 : -1;

            for (int i = 0; i < SetupRecords.Count; i++)
            {
                if (stats.quantity <= SetupRecords[i].Quantity)
                {
                    break;
                }

                index = i;
            }

            return index != -1;
        }

        [Serializable]
        public class SetupRecord
        {
            [SerializeField]
            private float quantity;
            [SerializeField]
            private Mesh mesh;

            public float Quantity => quantity;
            public Mesh Mesh => mesh;
        }
    }
}

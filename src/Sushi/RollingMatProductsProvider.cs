/*
 * Finds product parts lying in a box around the mat for decoration mode to draw from.
 * CollectAvailableProducts overlaps the configured box against the chosen layers, gathers each
 * hit's ProductPart and all parts of any hit Container, and then drops those on the ignore list.
 * The ignore list has to be set before collecting, as RollingMat does with parts already in its
 * slots. TryGetProduct then searches the collected list for a part similar to a given one.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class RollingMatProductsProvider : MonoBehaviour {
        private readonly PhysicsHelper physicsHelper = new PhysicsHelper();
        private readonly List<ProductPart> allAvailableProductParts = new List<ProductPart>();
        private readonly List<ProductPart> ignoredProductParts = new List<ProductPart>();

        [SerializeField] private Bounds checkingAreaBounds;
        [SerializeField] private LayerMask checkingLayers;

        public IReadOnlyList<ProductPart> AllAvailableProductParts => allAvailableProductParts;

        public void SetIgnoredProductParts(IEnumerable<ProductPart> productParts) {
            ignoredProductParts.Clear();
            ignoredProductParts.AddRange(productParts);
        }

        /// <summary>
        /// Also removes the part from the current list, so it stops being offered without a new
        /// collection.
        /// </summary>
        public void AddIgnoredProductPart(ProductPart productPart) {
            if (ignoredProductParts.Contains(productPart)) {
                return;
            }
            
            ignoredProductParts.Add(productPart);
            allAvailableProductParts.Remove(productPart);
        }

        public void CollectAvailableProducts() {
            // Cleared first because the helper appends to the list it is given.
            allAvailableProductParts.Clear();
            physicsHelper.GetProductPartsInArea(checkingAreaBounds, transform, checkingLayers, allAvailableProductParts);
            allAvailableProductParts.RemoveAll(x => ignoredProductParts.Contains(x));
        }

        public bool TryGetProduct(ProductPart previousProduct, out ProductPart resultPart) {
            return SushiProductComparisonHelpers.TryFindSimilarProduct(previousProduct, allAvailableProductParts, out resultPart);
        }

        /// <summary>
        /// Draws the box in the object's local space, then restores the previous gizmo matrix.
        /// </summary>
        private void OnDrawGizmos() {
            var prevMatrix4X4 = Gizmos.matrix;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(checkingAreaBounds.center, checkingAreaBounds.size);
            Gizmos.matrix = prevMatrix4X4;
        }

        private class PhysicsHelper {
            /// <summary>
            /// OverlapBoxNonAlloc fills at most the array's length, so a single query returns at
            /// most 256 colliders.
            /// </summary>
            private readonly Collider[] collidersInArea = new Collider[256];
            /// <summary>
            /// A set, so a part with several colliders, or one reached both directly and through
            /// its container, is listed once.
            /// </summary>
            private readonly HashSet<ProductPart> uniqueProductParts = new HashSet<ProductPart>();
            
            public void GetProductPartsInArea(Bounds areaBounds, Transform areaBoundsTransform, LayerMask layerMask, List<ProductPart> result) {
                Prepare();
                var collidersInAreaCount = CollectColliders(areaBounds, areaBoundsTransform, layerMask);
                ProcessColliders(collidersInAreaCount);
                result.AddRange(uniqueProductParts);
            }

            private void Prepare() {
                uniqueProductParts.Clear();
            }

            private int CollectColliders(Bounds areaBounds, Transform areaBoundsTransform, LayerMask layerMask) {
                // The box center is moved into world space and the transform's rotation is used,
                // but the extents are passed as they are, so only the center follows the
                // transform's scale.
                return Physics.OverlapBoxNonAlloc(
                    areaBoundsTransform.TransformPoint(areaBounds.center), 
                    areaBounds.extents, 
                    collidersInArea, 
                    areaBoundsTransform.rotation, 
                    layerMask.value
                );
            }

            private void ProcessColliders(int collidersInAreaCount) {
                for (int i = 0; i < collidersInAreaCount; i++) {
                    ProcessCollider(collidersInArea[i]);
                }
            }

            private void ProcessCollider(Collider collider) {
                var productPart = collider.GetComponentInParent<ProductPart>();
                if (productPart != null) {
                    uniqueProductParts.Add(productPart);
                }
                
                var container = collider.GetComponentInParent<Container>();
                if (container != null) {
                    foreach (var part in container.Parts) {
                        uniqueProductParts.Add(part);
                    }
                }
            }
        }
    }
}

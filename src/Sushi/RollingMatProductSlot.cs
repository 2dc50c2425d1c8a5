/*
 * A group of spawn points on the rolling mat holding placed parts that must share one product id
 * and one tempura state. Queries read each point's spawn field to count filled points, find a free
 * one or return the first placed part. CanPlaceProduct accepts a part only while a point is free
 * and the part matches the part already placed. Every part registered on a point is made kinematic
 * with collisions off, and Clear destroys placed objects and unregisters them.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class RollingMatProductSlot : MonoBehaviour {
        [SerializeField] private List<SpawnPoint> productPlacementCollection;

        /// <summary>
        /// Counts points whose spawn is set, whatever type it is.
        /// </summary>
        public int AssignedProductsCount => ProductPlacementCollection.Count(x => x.spawn != null);
        public IReadOnlyList<SpawnPoint> ProductPlacementCollection => productPlacementCollection;

        public IEnumerable<ProductPart> GetPlacedParts() {
            // The cast drops spawns that are not ProductPart along with empty points.
            return productPlacementCollection.Select(x => x.spawn as ProductPart).Where(x => x != null);
        }
        
        public bool IsMovableAssignedToAnySpawnPoint(IMovable movable) {
            return productPlacementCollection.Exists(x => x.spawn == movable);
        }
        
        /// <summary>
        /// Returns the first free point in list order, the same order GetEmptySpawnPointPosition
        /// walks.
        /// </summary>
        public bool TryGetFreeSpawnPoint(out SpawnPoint spawnPoint) {
            spawnPoint = productPlacementCollection.Find(x => x.spawn == null);
            return spawnPoint != null;
        }

        public bool IsFullyFilled() {
            return ProductPlacementCollection.All(entry => entry.spawn != null);
        }

        public bool HasAnyProductAssigned() {
            return ProductPlacementCollection.Any(x => x.spawn != null);
        }

        public bool TryGetAssignedProductPart(out ProductPart productPart) {
            productPart = GetAssignedProductPart();
            return productPart != null;
        }
        
        [CanBeNull]
        public ProductPart GetAssignedProductPart() {
            foreach (var entry in productPlacementCollection) {
                if (entry.spawn is ProductPart productPart) {
                    return productPart;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares only against the first placed part. An empty slot accepts any part, since no
        /// part is assigned and the tempura check then returns false. A slot holding id X rejects
        /// id Y, and a full slot rejects everything.
        /// </summary>
        public bool CanPlaceProduct(ProductPart productPart) {
            if (!IsFullyFilled()) {
                if (!TryGetAssignedProductPart(out var assignedProduct) || assignedProduct.stats.productID == productPart.stats.productID) {
                    return !TempuraStateProhibitsPlacing(productPart, assignedProduct);
                }
            }

            return false;
        }

        private bool TempuraStateProhibitsPlacing(ProductPart partToPlace, [CanBeNull] ProductPart assignedPart) {
            if (assignedPart == null) {
                return false;
            }
            
            return !SushiProductComparisonHelpers.HaveSameTempura(partToPlace, assignedPart);
        }

        /// <summary>
        /// Returns Vector3.zero when every point is taken.
        /// </summary>
        public Vector3 GetEmptySpawnPointPosition() {
            foreach (var entry in ProductPlacementCollection) {
                if (entry.spawn == null) {
                    return entry.transform.position;
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so the spawn reference is still
        /// usable when the point is unregistered right after.
        /// </summary>
        public void Clear() {
            foreach (var entry in ProductPlacementCollection) {
                if (entry.spawn.IsNotNull()) {
                    Destroy(entry.spawn.gameObject);
                    entry.UnregisterMovable();
                }
            }
        }

        public void DeactivateProducts() {
            foreach (var entry in ProductPlacementCollection) {
                if (entry.spawn != null) {
                    entry.spawn.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Subscribes to every point; OnDestroy removes the same handlers.
        /// </summary>
        protected virtual void Awake() {
            foreach (var spawnPoint in productPlacementCollection) {
                spawnPoint.MovableRegistered += SpawnPointOnMovableRegistered;
            }
        }

        protected virtual void OnDestroy() {
            foreach (var spawnPoint in productPlacementCollection) {
                spawnPoint.MovableRegistered -= SpawnPointOnMovableRegistered;
            }
        }
        
        /// <summary>
        /// Placed parts become kinematic and stop detecting collisions, so physics cannot push them
        /// off their points.
        /// </summary>
        private void SpawnPointOnMovableRegistered(IMovable movable) {
            movable.PhysicsController.MoveRigidbody.IsKinematicExtended(true);
            movable.PhysicsController.MoveRigidbody.detectCollisions = false;
        }
    }
}

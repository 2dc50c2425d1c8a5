/*
 * Tests whether the cover's swing from open to closed would hit anything. It sweeps a box collider
 * through evenly spaced poses between two reference transforms and runs a physics overlap query at
 * each pose, ignoring triggers. Hits on listed colliders, or on anything under a shared parent,
 * are skipped. The remaining hits are resolved to their parent Clickable and collected into a set.
 * The check moves the box collider's own transform and leaves it at the closed pose.
 */
using System;
using LanleTix;
using System.Collections.Generic;
using UnityEngine;
namespace Baking
{
    public class BakingDeepFryerBasketCollisionChecker : MonoBehaviour
    {
        /// <summary>
        /// Six samples give t = 0, 0.2, 0.4, 0.6, 0.8 and 1, so both end poses are included. The
        /// divisor below is this count minus one, so the count must stay at least 2.
        /// </summary>
        private const int COVER_COLLISION_CHECK_ITERATIONS = 6;


        [SerializeField] Transform coverOpenedTransformSetup;
        [SerializeField] Transform coverClosedTransformSetup;
        [SerializeField] BoxCollider coverMovementCollisionCheckBoxCollider;
        [SerializeField] Transform commonParentToIgnoreCollisions;
        [SerializeField] List<Collider> coverCloseCollidersToIgnore;


        /// <summary>
        /// Returns true when anything blocks, along with the blockers. The set holds each Clickable
        /// once, even when it is hit at several samples or through several of its colliders.
        /// </summary>
        public bool CheckCoverMovementCollision(out HashSet<Clickable> blockingClickables)
        {
            blockingClickables = new HashSet<Clickable>();

            for (int i = 0;  i < COVER_COLLISION_CHECK_ITERATIONS; i++)
            {
                // first, position the overlap box at slightly higher resolution
                float interpolationParameter = (float)i / (COVER_COLLISION_CHECK_ITERATIONS - 1);

                // For example, at i = 3 the box sits at t = 3 / 5 = 0.6, which is 60% of the way
                // from the opened pose to the closed pose.
                PositionCoverMovementCollisionCheckBoxCollider(interpolationParameter);

                // OverlapBox takes world-space centre, half extents and rotation, so the
                // collider's local centre and size are converted first.
                Vector3 boxPosition = GetOverlapBoxWorldPosition();
                Vector3 boxHalfExtents = GetOverlapBoxWorldSize() * 0.5f;
                Quaternion boxRotation = GetOverlapBoxWorldRotation();

                // second, perform the overlap check
                Collider[] colliders = Physics.OverlapBox(boxPosition, boxHalfExtents, boxRotation, Physics.AllLayers, QueryTriggerInteraction.Ignore);

                // third, check what the result are
                foreach (Collider collider in colliders)
                {
                    // do not charge the throw out for the assigned colliders
                    if (coverCloseCollidersToIgnore.Contains(collider))
                        continue;

                    // do not charge the throw out for the child objects of predefined GameObject
                    if(LanleTix.Utils.HasParent(collider.transform, commonParentToIgnoreCollisions))
                        continue;

                    // now try to find a Clickable from collider
                    Clickable clickable = collider.GetComponentInParent<Clickable>();

                    // Hits with no Clickable in their parent chain are ignored, so plain scenery
                    // never counts as blocking.
                    if (clickable != null)
                    {
                        blockingClickables.Add(clickable);
                    }
                }
            }

            return blockingClickables.Count > 0;
        }

        /// <summary>
        /// Interpolates position and rotation separately between the two setup transforms and moves
        /// the probe collider there.
        /// </summary>
        private void PositionCoverMovementCollisionCheckBoxCollider(float interpolationParameter)
        {
            Quaternion interpolatedRotation = Quaternion.Lerp(coverOpenedTransformSetup.rotation, coverClosedTransformSetup.rotation, interpolationParameter);
            Vector3 interpolatedPosition = Vector3.Lerp(coverOpenedTransformSetup.position, coverClosedTransformSetup.position, interpolationParameter);

            coverMovementCollisionCheckBoxCollider.transform.position = interpolatedPosition;
            coverMovementCollisionCheckBoxCollider.transform.rotation = interpolatedRotation;
        }

        private Vector3 GetOverlapBoxWorldPosition()
        {
            // TransformPoint applies the transform's position, rotation and scale to the
            // collider's local centre.
            return coverMovementCollisionCheckBoxCollider.transform.TransformPoint(coverMovementCollisionCheckBoxCollider.center);
        }

        private Vector3 GetOverlapBoxWorldSize()
        {
            Vector3 worldSize;

            // Each local axis of the size is transformed separately and its length taken, which
            // gives the world extent along the box's own axes. For example, size (1, 2, 1) under
            // scale (2, 2, 2) gives (2, 4, 2), and a negative scale still yields positive lengths.
            Vector3 worldSizeByX = coverMovementCollisionCheckBoxCollider.transform.TransformVector(Vector3.Scale(coverMovementCollisionCheckBoxCollider.size, Vector3.right));
            Vector3 worldSizeByY = coverMovementCollisionCheckBoxCollider.transform.TransformVector(Vector3.Scale(coverMovementCollisionCheckBoxCollider.size, Vector3.up));
            Vector3 worldSizeByZ = coverMovementCollisionCheckBoxCollider.transform.TransformVector(Vector3.Scale(coverMovementCollisionCheckBoxCollider.size, Vector3.forward));
            
            worldSize = new Vector3(worldSizeByX.magnitude, worldSizeByY.magnitude, worldSizeByZ.magnitude);

            return worldSize;
        }

        private Quaternion GetOverlapBoxWorldRotation()
        {
 
            // The rotation pairs with the per-axis extents above, which are measured along these
            // same rotated axes.
            return coverMovementCollisionCheckBoxCollider.transform.rotation ;
        }
    }
}

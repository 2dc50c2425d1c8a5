using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class MakiStandSpawnPoint : SpawnPoint
    {
        [SerializeField]
        private RollingMat mat;
        [SerializeField]
        private float width;
        [SerializeField]
        private float makiSpacing = 0.01f;

        /// <summary>
        /// Set by CheckMove and consumed by the next registration, then reset to 0, so a
        /// registration without a prior check inserts at the front.
        /// </summary>
        public int IndexToInsertMovable { get; set; }
        public float MakiSpacing => makiSpacing;

        private readonly List<IMovable> movables = new List<IMovable>();

        public List<IMovable> Movables => movables;

        /// <summary>
        /// Edges are half the width either side of the centre, turned only by the parent's yaw.
        /// </summary>
        public Vector3 WorldSpaceLeftEdgePosition => transform.position - AccountedForParentRotation(Vector3.right * (width * 0.5f));
        public Vector3 WorldSpaceRightEdgePosition => transform.position + AccountedForParentRotation(Vector3.right * (width * 0.5f));

        public override void Awake()
        {
            base.Awake();
            
            // Owner is the serialized mat, but the rotation maths reads transform.parent, so the
            // two must be the same object.
            Owner = mat;
            if (transform.parent.GetComponent<RollingMat>() == null)
            {
                Debug.LogError("this script assumes that MakiStandSpawnPoint is a direct child of RollingMat. Make sure it is so, or change the script to not depend on it.");
            }
        }

        private void OnEnable()
        {
            MovableRegistered += OnMovableRegistered;
            MovableUnregistered += OnMovableUnRegistered;
        }

        private void OnDisable()
        {
            MovableRegistered -= OnMovableRegistered;
            MovableUnregistered -= OnMovableUnRegistered;
        }

        private void OnMovableUnRegistered(IMovable movable)
        {
            movables.Remove(movable);
        }

        private void OnMovableRegistered(IMovable movable)
        {
            // A duplicate registration is ignored so the list holds each roll once.
            if (movables.Contains(movable)) return;
            movables.Insert(IndexToInsertMovable, movable);
            IndexToInsertMovable = 0;
        }

        protected override bool ShouldBlockUnregister(IMovable what)
        {
            // Unregistering is never blocked here, so rolls can always leave the mat.
            return false;
        }

        protected override bool CheckMove(IMovable movable)
        {
            var isOk = TryGetSuitablePosition(movable,  out var targetPosition, out var movableIndexWhenInGap);
            if (isOk)
            {
                // The gap's index is remembered so the roll is inserted in left-to-right order
                // when it registers.
                IndexToInsertMovable = movableIndexWhenInGap;
                whereToMove.position = targetPosition;
            }
            return isOk;
        }

        private bool TryGetSuitablePosition(IMovable movable, out Vector3 targetPosition, out int movableIndexWhenInGap)
        {
            // The list is ordered left edge gap, gaps between rolls, right edge gap; indices refer
            // to movables.
            var gaps = ComputeGaps();
            
            // If it's the first movable, don't bother with searching and picking the closest one
            if (gaps.Count == 1)
            {
                targetPosition = gaps[0].startPosition + AccountedForParentRotation(Vector3.right * (gaps[0].length * 0.5f));
                targetPosition.y += movable.PhysicsController.CurrentMesh.bounds.extents.y;
                movableIndexWhenInGap = 0;
                return true;
            }

            // Gaps are tried nearest the mat centre first, so rolls fill inward before reaching
            // the edges.
            gaps.Sort((gap1, gap2) =>
            {
                var targetPosition1 = gap1.startPosition + AccountedForParentRotation(Vector3.right * (gap1.length * 0.5f));
                var targetPosition2 = gap2.startPosition + AccountedForParentRotation(Vector3.right * (gap2.length * 0.5f));
                var positionOnSameHeightAsMat = transform.position.With(y: targetPosition1.y);
                var distance1 = Vector3.Distance(targetPosition1, positionOnSameHeightAsMat);
                var distance2 = Vector3.Distance(targetPosition2, positionOnSameHeightAsMat);
                return distance1.CompareTo(distance2);
            });

            foreach (var gap in gaps)
            {
                var makiMeshBounds = movable.PhysicsController.CurrentMesh.bounds;
                var distancePerMaki = makiMeshBounds.size.x;
                // The 0.001 tolerance lets a roll fill a gap of exactly its width plus spacing
                // despite float error.
                var fitsInGap = gap.length + 0.001f >= distancePerMaki + makiSpacing;
                if (fitsInGap)
                {
                    // While the maki is in the middle of the mat, y=0 means the middle of the mat, which means that it's slightly outside the mat, and we don't want that
                    // So we offset the maki such that it fits vertically within the bounds of the mat
                    // However, some makis are placed such, that their own center is not the pivot of the maki, i.e., the extreme center point of the mesh.
                    // Therefore, we offset the maki by its bound's extent in the x axis to further right to account for such cases.
                    var offsetToAccountForMakiBoundsOffcenter = movable.gameObject.transform.localPosition - makiMeshBounds.center;
                    var targetOffset = makiSpacing + 0.5f * distancePerMaki + offsetToAccountForMakiBoundsOffcenter.x;
                    // The result has no height adjustment, so the placed height comes from the
                    // gap's start point.
                    targetPosition = gap.startPosition + AccountedForParentRotation(new Vector3(targetOffset, 0f, 0f));
                    movableIndexWhenInGap = gap.movableIndexWhenInGap;
                    return true;
                }
            }

            targetPosition = Vector3.zero;
            // int.MinValue marks failure; callers use it only when the method returns true.
            movableIndexWhenInGap = int.MinValue;
            return false;
        }

        private readonly struct Gap
        {
            public readonly Vector3 startPosition;
            public readonly float length;
            public readonly int movableIndexWhenInGap;

            public Gap(Vector3 startPosition, float length, int movableIndexWhenInGap)
            {
                this.startPosition = startPosition;
                this.length = length;
                this.movableIndexWhenInGap = movableIndexWhenInGap;
            }
        }

        /// <summary>
        /// Gap, is the first point where a maki can fit on <see cref="movablePosition"/>.
        /// i.e., a point in space that is sufficiently far from any meshes et al
        /// </summary>
        private List<Gap> ComputeGaps()
        {
            // Each gap's length is measured along the mat's rotated x axis from its start point.
            var gaps = new List<Gap>();

            void ComputeAndAddFirstGap()
            {
                var rendererBounds = movables[0].PhysicsController.CurrentRenderer.bounds;
                var meshBounds = movables[0].PhysicsController.CurrentMesh.bounds;
                var desiredPosition = WorldSpaceLeftEdgePosition;
                desiredPosition.y = rendererBounds.center.y;
                var distanceFromBoundsCenterToEdgeAlongX = new Vector3(-meshBounds.extents.x, 0f, 0f);
                // The left corner of the mesh closest to the mat.
                var edgeOfFirstMovableInPositiveXAxis = rendererBounds.center + AccountedForParentRotation(distanceFromBoundsCenterToEdgeAlongX);
                // If the first roll sits farther out than the mat edge, relative to the centre,
                // there is no usable room and the gap length is 0.
                var distanceBetweenDesiredPositionAndExtremeXPoint =
                    (transform.position - desiredPosition).sqrMagnitude < // source point could be both edge of mat
                    (transform.position - edgeOfFirstMovableInPositiveXAxis).sqrMagnitude ? // or left bound of maki, decide which one is closest
                        0f : // the closest one is the maki bound, so there is no gap between it and mat edge
                        (desiredPosition - edgeOfFirstMovableInPositiveXAxis).magnitude; // the closest one is mat edge, so the gap length is the distance between two points
                gaps.Add(new Gap(desiredPosition, distanceBetweenDesiredPositionAndExtremeXPoint, 0));
            }

            void ComputeAndAddGapsBetweenMovables()
            {
                // this might work for rice maki with no positive x extent in mesh but meh, shouldn't be an issue
                for (int i = 0; i < movables.Count - 1; i++)
                {
                    var leftRendererBounds = movables[i].PhysicsController.CurrentRenderer.bounds;
                    var rightRendererBounds = movables[i + 1].PhysicsController.CurrentRenderer.bounds;
                    // Centre to centre distance minus both half widths gives the free space
                    // between two rolls.
                    var distanceBetweenMovables = (leftRendererBounds.center - rightRendererBounds.center).magnitude;
                    
                    var leftMeshBounds = movables[i].PhysicsController.CurrentMesh.bounds;
                    var rightMeshBounds = movables[i + 1].PhysicsController.CurrentMesh.bounds;

                    var rCl = leftRendererBounds.center;
                    
                    // mCl is position of the 6 o'clock extreme right side corner of the maki (see below) at the maki level
                    //   d
                    //  c o b    this is the top view of the maki, i want mlC
                    //   a
                    
                    // the corner of the extremely right side of the maki
                    var animCorner = new Vector3(leftMeshBounds.extents.x, 0f, 0f);
                    var animCornerOnMovableLevel = AccountedForParentRotation(animCorner);
                    var rClCornerOnFirstMovable = rCl + animCornerOnMovableLevel;
                    
                    var animationWidht = distanceBetweenMovables -
                        // first maki radius
                        leftMeshBounds.extents.x -
                        // second maki radius
                        rightMeshBounds.extents.x;
                    
                    // Index i + 1 inserts the new roll between rolls i and i + 1.
                    gaps.Add(new Gap(rClCornerOnFirstMovable, animationWidht, i + 1));
                }
            }

            void ComputeAndAddLastGap()
            {
                var rendererBounds = movables.Last().PhysicsController.CurrentRenderer.bounds;
                var meshBounds = movables.Last().PhysicsController.CurrentMesh.bounds;
                var desiredPosition = WorldSpaceRightEdgePosition;
                desiredPosition.y = rendererBounds.center.y;
                var distanceFromBoundsCenterToEdgeAlongX = new Vector3(meshBounds.extents.x, 0f, 0f);
                // The right corner of the mesh closest to the mat.
                var edgeOfLastMovableInPositiveXAxis = rendererBounds.center + AccountedForParentRotation(distanceFromBoundsCenterToEdgeAlongX);
                // Same test as for the first gap, mirrored to the right edge.
                var distanceBetweenDesiredPositionAndExtremeXPoint =
                    (transform.position - desiredPosition).sqrMagnitude < // source point could be both edge of mat
                    (transform.position - edgeOfLastMovableInPositiveXAxis).sqrMagnitude ? // or right bound of maki, decide which one is closest
                        0f : // the closest one is the maki bound, so there is no gap between it and mat edge
                        (desiredPosition - edgeOfLastMovableInPositiveXAxis).magnitude; // the closest one is mat edge, so the gap length is the distance between two points
                // The last gap starts at the last roll's right side and inserts at the end of the
                // list.
                gaps.Add(new Gap(edgeOfLastMovableInPositiveXAxis, distanceBetweenDesiredPositionAndExtremeXPoint, movables.Count));
            }

            // An empty mat yields one gap spanning the whole width from the left edge.
            if (movables.Count == 0)
            {
                gaps.Add(new Gap(WorldSpaceLeftEdgePosition, width, 0));
                return gaps;
            }

            ComputeAndAddFirstGap();
            ComputeAndAddGapsBetweenMovables();
            ComputeAndAddLastGap();

            return gaps;
        }
        
        private void OnDrawGizmosSelected()
        {
            var gaps = ComputeGaps();
            foreach (var gap in gaps)
            {
                // startPosition is actuall a position where a maki
                // but endPosition is the end of the gap, so a position where you would not normally place a maki
                var startPosition = gap.startPosition;
                var endPosition = gap.startPosition + AccountedForParentRotation(Vector3.right * gap.length);
                
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(startPosition, 0.003f);
                Gizmos.DrawWireSphere(endPosition, 0.003f);
                Gizmos.DrawLine(startPosition, endPosition);
            }

            Gizmos.color = Color.white;
            Gizmos.DrawSphere(WorldSpaceLeftEdgePosition, 0.005f);
            Gizmos.DrawSphere(WorldSpaceRightEdgePosition, 0.005f);
        }

        private Vector3 AccountedForParentRotation(Vector3 v)
        {
            // Only the parent's yaw is applied, so tilt of the parent is ignored in all offsets.
            var rotationOffset = Quaternion.AngleAxis(transform.parent.rotation.eulerAngles.y, Vector3.up);
            return rotationOffset * v;
        }
    }
}

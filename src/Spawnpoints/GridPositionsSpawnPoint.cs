/*
 * Fits movables onto a grid of candidate points built in Awake inside activeAreaBounds, working in
 * this transform's local space. Existing movables are turned into local bounds. Each fit tries
 * every grid point with a preferred yaw, and tries the 90-degree alternative only if none fits. It
 * keeps the free point nearest a preferred position, with the box resting on the point and lying
 * wholly inside the area. Public helpers return world positions and rotations for one or several
 * items and reserve each fitted box. CheckMove previews the spot nearest the hovered point on
 * WhereTo, and HandleMovables moves items and registers them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LanleTix;
using Object = UnityEngine.Object;

namespace Spawnpoints
{
    public class GridPositionsSpawnPoint : SpawnpointWithMovablesList
    {
        /// <summary>
        /// Grid point counts along local x and z; if either is zero there are no points, so nothing
        /// fits.
        /// </summary>
        [SerializeField]
        private int xAxisPositionCount;
        [SerializeField]
        private int zAxisPositionCount;

        /// <summary>
        /// SelfX and SelfZ put the movable's longer side along local x or z; SelfLonger and
        /// SelfShorter align it with the area's longer or shorter side.
        /// </summary>
        private enum MovableLongerSideAlignment
        {
            SelfX,
            SelfZ,
            SelfLonger,
            SelfShorter
        }
        
        [SerializeField]
        private MovableLongerSideAlignment movableLongerSidePreferredAlignment;
        /// <summary>
        /// Local box that every placed item must lie fully inside; the grid spans it.
        /// </summary>
        [SerializeField]
        protected Bounds activeAreaBounds;

        /// <summary>
        /// Optional extra gate for CheckMove, set through SetCheckMoveAdditionalCondition.
        /// </summary>
        private Func<IMovable, bool> checkMoveAdditionalCondition;

        /// <summary>
        /// Grid points in local space at height 0, indexed z * xAxisPositionCount + x.
        /// </summary>
        private Vector3[] positions;
        
        
        /// <summary>
        /// Always reports not busy, so this spot never refuses an item on that ground.
        /// </summary>
        public override bool IsBusy { get => false; protected set => base.IsBusy = value; }

        
        public override void Awake()
        {
            base.Awake();
            // Positions must exist before any fit query, so they are built here first.
            GeneratePositions();
            MovableRegistered += OnMovableRegistered;
            MovableUnregistered += OnMovableUnRegistered;
        }

        private void GeneratePositions()
        {
            positions = new Vector3[xAxisPositionCount * zAxisPositionCount];
            // Dividing by count + 1 keeps points off the area's edges. Example: size.x 1 and 3
            // points give step 0.25, so points lie at min.x + 0.25, 0.5 and 0.75.
            var xStepSize = activeAreaBounds.size.x / (xAxisPositionCount + 1);
            var zStepSize = activeAreaBounds.size.z / (zAxisPositionCount + 1);
            var xPosOffset = activeAreaBounds.min.x;
            var zPosOffset = activeAreaBounds.min.z;
            
            for (var x = 0; x < xAxisPositionCount; x++)
            {
                for (var z = 0; z < zAxisPositionCount; z++)
                {
                    var xPos = xPosOffset + (xStepSize * (1 + x));
                    var yPos = 0;
                    var zPos = zPosOffset + (zStepSize * (1 + z));
                    positions[z * xAxisPositionCount + x] = new Vector3(xPos, yPos, zPos);
                }
            }
        }

        /// <summary>
        /// The handlers keep Movables unique and current, since every fit reads existing bounds
        /// from it.
        /// </summary>
        private void OnMovableUnRegistered(IMovable movable)
        {
            var localMovables = Movables;
            
            if (localMovables.Contains(movable))
            {
                localMovables.Remove(movable);
            }
        }

        private void OnMovableRegistered(IMovable movable)
        {
            var localMovables = Movables;
            if (!localMovables.Contains(movable))
            {
                localMovables.Add(movable);
            }
        }
        
        public override void OnLeftClick()
        {
            // Clicks are ignored while a context mode, repair mode or the mop is active; otherwise
            // the held movable, if any, is placed.
            if (Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
                return;
            
            if (Singleton<RepairMode>.Me.IsActive || Mop.IsActive)
                return;
            
            if (!OwnerDisabled && Player.Me.ActiveMovable != null)
            {
                DetermineWhatToDoWithMovable(Player.Me.ActiveMovable, null);
            }
        }

        public void SetCheckMoveAdditionalCondition(Func<IMovable, bool> condition)
        {
            checkMoveAdditionalCondition = condition;
        }

        /// <summary>
        /// Returns the preferred world yaw if the box fits at any grid point with it; otherwise it
        /// returns the alternative, even if that does not fit either.
        /// </summary>
        public Quaternion GetWorldPlacementRotation(Bounds boundsToCheck)
        {
            List<Bounds> existingBounds = new List<Bounds>();
            FetchExistingMovablesBounds(Movables, existingBounds);
            GetLocalPlacementRotation(boundsToCheck, out var preferredRotation, out var alternativeRotation);

            if (TryFitBounds(boundsToCheck, Vector3.zero, preferredRotation, existingBounds, out _, out _))
            {
                return transform.rotation * preferredRotation;
            }
            
            return transform.rotation * alternativeRotation;
        }

        private void GetLocalPlacementRotation(Bounds boundsToCheck, out Quaternion preferredRotation, out Quaternion alternativeRotation)
        {
            var activeAreaBoundsSizeX = activeAreaBounds.size.x;
            var activeAreaBoundsSizeZ = activeAreaBounds.size.z;
            var boundsToCheckSizeX = boundsToCheck.size.x;
            var boundsToCheckSizeZ = boundsToCheck.size.z;
            // Equal sizes count as not longer along x.
            var spawnPointRect = activeAreaBoundsSizeX > activeAreaBoundsSizeZ;
            var movableRect = boundsToCheckSizeX > boundsToCheckSizeZ;
            
            var isMovableRotated = false;

            switch (movableLongerSidePreferredAlignment)
            {
                // Rotating by 90 degrees about y swaps the box's x and z sizes. Example:
                // SelfLonger with an area wider in x and a box deeper in z rotates the box.
                case MovableLongerSideAlignment.SelfLonger:
                    isMovableRotated = spawnPointRect != movableRect;
                    break;
                case MovableLongerSideAlignment.SelfShorter:
                    isMovableRotated = spawnPointRect == movableRect;
                    break;
                case MovableLongerSideAlignment.SelfX:
                    isMovableRotated = !movableRect;
                    break;
                case MovableLongerSideAlignment.SelfZ:
                    isMovableRotated = movableRect;
                    break;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }
            
            preferredRotation = isMovableRotated ? Quaternion.Euler(0, 90, 0) : Quaternion.identity;
            alternativeRotation = isMovableRotated ? Quaternion.identity : Quaternion.Euler(0, 90, 0);
        }

        /// <summary>
        /// Makes count attempts and appends to result without clearing it. Each success is added to
        /// the existing bounds so later boxes avoid it, and failures leave fewer than count
        /// entries.
        /// </summary>
        public void GetBoundsFitSetup(Bounds bounds, int count, Vector3 preferredPosition, IMovable movableToIgnore, List<(Vector3 position, Quaternion rotation)> result)
        {
            var existingBounds = new List<Bounds>();
            FetchExistingMovablesBounds(Movables.Where(x => x != movableToIgnore), existingBounds);
            // The preferred point is flattened onto the grid plane at local y 0, and
            // movableToIgnore's own bounds are left out.
            var localPreferredPosition = transform.InverseTransformPoint(preferredPosition).With(y: 0f);
            
            for (var i = 0; i < count; ++i)
            {
                if (TryFitBounds(bounds, localPreferredPosition, existingBounds, out var localPosition, out var localRotation, out var fittedBounds))
                {
                    result.Add((transform.TransformPoint(localPosition), transform.rotation * localRotation));
                    existingBounds.Add(fittedBounds);
                }
            }
        }
        
        /// <summary>
        /// A single-box version of GetBoundsFitSetup; it returns zero position and identity
        /// rotation when nothing fits.
        /// </summary>
        public bool TryGetBoundsFitSetup(Bounds bounds, Vector3 preferredPosition, IMovable movableToIgnore, out Vector3 worldPosition, out Quaternion worldRotation)
        {
            var existingBounds = new List<Bounds>();
            FetchExistingMovablesBounds(Movables.Where(x => x != movableToIgnore), existingBounds);
            var localPreferredPosition = transform.InverseTransformPoint(preferredPosition).With(y: 0f);
            if (TryFitBounds(bounds, localPreferredPosition, existingBounds, out var localPosition, out var localRotation, out _))
            {
                worldPosition = transform.TransformPoint(localPosition);
                worldRotation = transform.rotation * localRotation;
                return true;
            }
            worldPosition = Vector3.zero;
            worldRotation = Quaternion.identity;
            return false;
        }

        public bool CanFitBounds(Bounds bounds, int count, Vector3 preferredPosition, IMovable movableToIgnore)
        {
            var result = new List<(Vector3 position, Quaternion rotation)>();
            GetBoundsFitSetup(bounds, count, preferredPosition, movableToIgnore, result);
            // Builds a fresh list, so true means every one of the count boxes fit.
            return result.Count == count;
        }
        
        public bool CanFitBounds(Bounds bounds, Vector3 preferredPosition, IMovable movableToIgnore)
        {
            return TryGetBoundsFitSetup(bounds, preferredPosition, movableToIgnore, out _, out _);
        }
        
        public override void HandleMovables(List<IMovable> movablesList)
        {
            // The shared list keeps batch items from taking the same point; each moved item
            // registers when its move ends.
            List<Bounds> existingBounds = new List<Bounds>();
            FetchExistingMovablesBounds(Movables, existingBounds);
            foreach (var movable in movablesList)
            {
                if (CheckMovableAndAddBoundsToList(movable, existingBounds, out var worldPosition, out var quaternion))
                {
                    HandleMove(movable, worldPosition, quaternion, delegate
                    {
                        RegisterMovable(movable);
                    });
                }
            }
        }
        
        /// <summary>
        /// Preferred position is the local origin, so the free point nearest it wins. On success
        /// the fitted local box is appended for later items.
        /// </summary>
        protected virtual bool CheckMovableAndAddBoundsToList(IMovable movableToCheck, List<Bounds> existingLocalSpaceBounds, out Vector3 worldPosition, out Quaternion worldRotation)
        {
            worldPosition = Vector3.zero;
            worldRotation = Quaternion.identity;
            if (!SpawnPoint.CheckDestination(movableToCheck, this, false))
                return false;
            
            var movableBounds = movableToCheck.LocalSpaceBounds;
            if (TryFitBounds(movableBounds, Vector3.zero, existingLocalSpaceBounds, out var localPosition, out var localRotation, out var fittedBounds))
            {
                worldPosition = transform.TransformPoint(localPosition);
                worldRotation = transform.rotation * localRotation;
                existingLocalSpaceBounds.Add(fittedBounds);
                return true;
            }
            
            return false;
        }
        
        private void HandleMove(IMovable what, Vector3 worldPosition, Quaternion worldRotation, OnMoveEndCallback onSuccess = null)
        {
            HandleMovableBeforePick(what);
            Singleton<ActionsManager>.Me.Move(what, SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(worldPosition, worldRotation, this), onSuccess);
        }

        protected override bool CheckMove(IMovable movable)
        {
            // Only an explicit false rejects, so with no condition set this passes.
            if (checkMoveAdditionalCondition?.Invoke(movable) == false)
            {
                return false;
            }
            
            List<Bounds> existingBounds = new List<Bounds>();
            FetchExistingMovablesBounds(Movables, existingBounds);
            
            // The hovered point is not flattened here; WhereTo moves only when a fit is found.
            var localPreferredPosition = transform.InverseTransformPoint(Game.KitchenServices.KitchenInput.hoveredHitPoint);
            if (TryFitBounds(movable.LocalSpaceBounds, localPreferredPosition, existingBounds, out var localPosition, out var localRotation, out _))
            {
                WhereTo.position = transform.TransformPoint(localPosition);
                WhereTo.rotation = transform.rotation * localRotation;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The alternative yaw is tried only if the preferred yaw fits nowhere, even if it would
        /// land nearer.
        /// </summary>
        private bool TryFitBounds(Bounds bounds, Vector3 preferredLocalPosition, List<Bounds> existingBounds, out Vector3 localPosition, out Quaternion localRotation, out Bounds evaluatedBounds)
        {
            GetLocalPlacementRotation(bounds, out var preferredRotation, out var alternativeRotation);
            
            localPosition = Vector3.zero;
            evaluatedBounds = default;
            if (TryFitBounds(bounds, preferredLocalPosition, preferredRotation, existingBounds, out localPosition, out evaluatedBounds))
            {
                localRotation = preferredRotation;
                return true;
            }
            
            if (TryFitBounds(bounds, preferredLocalPosition, alternativeRotation, existingBounds, out localPosition, out evaluatedBounds))
            {
                localRotation = alternativeRotation;
                return true;
            }

            localRotation = Quaternion.identity;
            return false;
        }
        
        /// <summary>
        /// Checks every grid point and keeps the free one with the smallest squared distance from
        /// the preferred position to the box center; on a tie the earlier index stays.
        /// </summary>
        private bool TryFitBounds(Bounds bounds, Vector3 preferredLocalPosition, Quaternion localRotation, List<Bounds> existingBounds, out Vector3 localPosition, out Bounds evaluatedBounds)
        {
            localPosition = Vector3.zero;
            evaluatedBounds = default;
            var found = false;
            var minDistanceSqr = float.MaxValue;
            foreach (var position in positions)
            {
                var positionBounds = GetBoundsBottomPlacedInPosition(bounds, position, localRotation);
                var cachedDistance = (preferredLocalPosition - positionBounds.center).sqrMagnitude;
                if (ContainedInActiveArea(positionBounds)
                    && positionBounds.NotIntersectingWithAny(existingBounds))
                {
                    if (!found || cachedDistance < minDistanceSqr)
                    {
                        evaluatedBounds = positionBounds;
                        localPosition = positionBounds.center;
                        minDistanceSqr = cachedDistance;
                        found = true;
                    }
                }
            }
            return found;
        }

        private bool ContainedInActiveArea(Bounds boundsToCheck)
        {
            // Since the area is an axis-aligned box, having both corners inside means the whole
            // box is inside.
            return activeAreaBounds.Contains(boundsToCheck.min) && activeAreaBounds.Contains(boundsToCheck.max);
        }

        private Bounds GetBoundsBottomPlacedInPosition(Bounds bounds, Vector3 localPosition, Quaternion localRotation)
        {
            var localRotatedBounds = bounds.GetRotatedBounds(localRotation);
            // A box's center lies midway between min and max, so this is 0.5. The center is
            // therefore lifted half the height. Example: size.y 0.4 puts the center 0.2 above the
            // point, with the bottom on it.
            var anchoringPosition = Mathf.InverseLerp(localRotatedBounds.min.y, localRotatedBounds.max.y, localRotatedBounds.center.y);
            localRotatedBounds.center = localPosition + Vector3.up * (localRotatedBounds.size.y * anchoringPosition);
            return localRotatedBounds;
        }
        
        private void HandleMovableBeforePick(IMovable movable)
        {
            if ((movable != null) && (movable.PhysicsController != null))
            {
                movable.PhysicsController.Detach();
            }
        }

        private void FetchExistingMovablesBounds(IEnumerable<IMovable> movables, List<Bounds> localSpaceBounds)
        {
            // Each box goes from its movable's local space to world, then into this spot's local
            // space, so all comparisons share one frame.
            var worldToLocalMatrix = transform.worldToLocalMatrix;
            foreach (var movable in movables)
            {
                var movableLocalToWorldMatrix = movable.gameObject.transform.localToWorldMatrix;
                localSpaceBounds.Add(movable.LocalSpaceBounds.GetTransformedBounds(worldToLocalMatrix * movableLocalToWorldMatrix));
            }
        }

        /// <summary>
        /// Draws the area and grid points in local space, with spheres shrinking as the point count
        /// grows, then restores the previous matrix.
        /// </summary>
        private void OnDrawGizmos()
        {
            var oldMatrix = Gizmos.matrix;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(activeAreaBounds.center, activeAreaBounds.size);
            if (positions != null)
            {
                foreach (var position in positions)
                {
                    Gizmos.DrawSphere(position, activeAreaBounds.max.magnitude / (xAxisPositionCount * zAxisPositionCount));
                }
            }
            Gizmos.matrix = oldMatrix;
        }
    }
}

/*
 * Places movables on a flat area outlined by an ordered ring of corner transforms, and keeps its
 * Movables list in step with its own register and unregister events. CalculatePossibleDestination
 * finds each spot. It first tries the four sides of an item with the same AssetId. Failing that,
 * it scans rows from the first corner. Only horizontal overlap with registered renderer bounds,
 * and with bounds reserved earlier in the same batch, counts as a clash. CheckMove previews the
 * result on WhereTo, while HandleMovables and DetermineWhatToDoWithMovable move items to temporary
 * spawn points raised by the height offset measured in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Baking;
using LanleTix;

namespace Spawnpoints
{
    public class BoundsSpawnpoint : SpawnpointWithMovablesList
    {
        /// <summary>
        /// Extra gap added to the summed half extents when a new item is placed beside a matching
        /// one.
        /// </summary>
        [SerializeField]
        protected float objectSeperation = 0.01f;
        
        /// <summary>
        /// Corners read in order as a closed ring. Corner 0 starts the fallback scan, and the edges
        /// 1→2 and 2→3 bound it, so the scan helpers need at least four corners.
        /// </summary>
        [SerializeField] protected Transform[] spawnpointEdges = new Transform[4];

        /// <summary>
        /// Always reports not busy, so this spot never refuses an item on that ground.
        /// </summary>
        public override bool IsBusy { get => false; protected set => base.IsBusy = value; }
        
        /// <summary>
        /// Height of WhereTo above its reference point, added to every move target and preview so
        /// the final position keeps that gap.
        /// </summary>
        protected float whereToYOffset;
        protected float WhereToYOffset => whereToYOffset;

        public override void Awake()
        {
            base.Awake();

            var parentMovableObject = GetComponentInParent<IMovable>();
            // Inside a parent movable with a parent spawn point, the offset is measured from that
            // movable; otherwise it is measured from this transform. Example: WhereTo at y 1.2 and
            // reference at y 1.0 gives 0.2.
            if (parentMovableSpawnpoint != null && parentMovableObject != null)
            {
                whereToYOffset = WhereTo.position.y - parentMovableObject.gameObject.transform.position.y;
            }
            else
            {
                whereToYOffset = WhereTo.position.y - transform.position.y;
            }

            // These handlers keep Movables free of duplicates and stale entries, since every
            // placement query reads bounds from it.
            MovableRegistered += OnMovableRegistered;
            MovableUnregistered += OnMovableUnRegistered;
        }

        private void OnMovableUnRegistered(IMovable movable)
        {
            if (Movables.Contains(movable))
            {
                Movables.Remove(movable);
            }
        }

        private void OnMovableRegistered(IMovable movable)
        {
            if (!Movables.Contains(movable))
            {
                Movables.Add(movable);
            }
        }

        public override void OnLeftClick()
        {
            // Clicks are ignored while a context mode, repair mode or the mop is active; otherwise
            // the held movable is routed to placement with no callback.
            if (Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
                return;
            
            if (Singleton<RepairMode>.Me.IsActive || Mop.IsActive)
                return;
            
            if (!OwnerDisabled && Player.Me.ActiveMovable != null)
            {
                DetermineWhatToDoWithMovable(Player.Me.ActiveMovable, null);
            }
        }
        
        public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
        {
            if (what == null)
                return null;
            
            spawn = null;

            // Ownership fields are cleared only when this spot owns the item; the collider and the
            // unregister event below run either way.
            if (what.OwnerSpawnPoint == this)
            {
                what.UnRegisterFromSpawnPoint();
                what.Owner = null;
                // Assigned before OwnerSpawnPoint is cleared, so it records this spot.
                what.PreviousSpawnPoint = what.OwnerSpawnPoint;
                what.OwnerSpawnPoint = null;

                // Unregister from the Parent SpawnPoint as well
                if (parentSpawnPoint != null)
                {
                    parentSpawnPoint.UnregisterMovable(what, stayInHand);
                }
                
                if (what.PhysicsEnabled)
                {
                    what.PhysicsController.OnUnregisterFromSpawnPoint(this);
                }

                // Play unregister sound if there is one
                if (!string.IsNullOrEmpty(onUnregisterMovableSound))
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(onUnregisterMovableSound, transform, delaySoundTime: onUnregisterMovableSoundDelay);
                }
            }

            // If a collider to disable was set, enable it
            if (colliderToDisable != null)
            {
                colliderToDisable.enabled = true;
            }
            
            // Through OnMovableUnRegistered this also drops the item from Movables.
            InvokeOnMovableUnregistered(what);
            return what;
        }
        
        /// <summary>
        /// Reserves a spot for one item within a batch. The item must pass the destination check
        /// and fit against registered items plus the list. On success its footprint at the found
        /// position is appended in place, so later items in the batch avoid it. The stored center
        /// is already raised by half the item's height.
        /// </summary>
        protected virtual bool CheckMovableAndAddBoundsToList(IMovable movableToCheck, List<MovableBounds> boundsToCheckAgainst, out Vector3 movePos)
        {
            movePos = Vector3.zero;
            if (!SpawnPoint.CheckDestination(movableToCheck, this, false))
            {
                return false;
            }
            bool canFit = false;
            movePos = CalculatePossibleDestination(movableToCheck, out canFit , out Bounds movableBounds, customAdditional: boundsToCheckAgainst);

            if (canFit)
            {
                boundsToCheckAgainst.Add(new MovableBounds()
                {
                    movable = movableToCheck,
                    bounds = new Bounds(movePos, movableBounds.size)
                });
                return true;   
            }
            return false;
        }
        
        private void HandleMove(IMovable what, Vector3 where, OnMoveEndCallback onSuccess = null)
        {
            // Physics is detached and cakes are told they are picked before moving. The temporary
            // target sits at the computed point plus the height offset and is destroyed once the
            // item registers there.
            HandleMovableBeforePick(what);
            Singleton<ActionsManager>.Me.Move(what, SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(where + new Vector3(0, WhereToYOffset, 0 ), this), onSuccess);
        }

        private void HandleMovableBeforePick(IMovable movable)
        {
            movable.PhysicsController?.Detach();
            if (movable is Cake cake)
            {
                cake.OnPick(this);
            }
        }

        #region Static Spawn point

        /// <summary>
        /// One list is shared across the loop so batch items don't claim the same place. Items with
        /// no room are skipped, and each moved item registers only when its move ends.
        /// </summary>
        public override void HandleMovables(List<IMovable> movablesList)
        {
            List<MovableBounds> boundsList = new List<MovableBounds>();
            foreach (var movable in movablesList)
            {
                if (CheckMovableAndAddBoundsToList(movable, boundsList, out var movePos))
                {
                    HandleMove(movable, movePos, delegate {
                        RegisterMovable(movable);
                    });   
                }
            }
        }

        protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
        {
            if (movable is IBakingForm bakingForm)
            {
                List<MovableBounds> movableBounds = new List<MovableBounds>();
                foreach (var doughSlot in bakingForm.DoughSlots)
                {
                    // Empty slots and stacks whose top cake is blocked by an item are skipped;
                    // slot cakes are moved without a completion callback.
                    if (doughSlot.CurrentCake == null 
                        || doughSlot.CurrentCake.StackingComponent.StackTopCake.StackingComponent.StackBlockedByItem)
                        continue;
                    if (CheckMovableAndAddBoundsToList(doughSlot.CurrentCake, movableBounds, out var movePos))
                    {
                        HandleMove(doughSlot.CurrentCake, movePos);
                    }
                }
            }
            else if (movable is Container container)
                HandleMovables(container.MovablesRecursive);
            else
                base.DetermineWhatToDoWithMovable(movable, callback);
        }

        #endregion

        #region Positioning Logic

        /// <summary>
        /// Stops at the first item that fits and moves nothing.
        /// </summary>
        private bool CheckIfAnyMovableCanFit(List<IMovable> movableList)
        {
            List<MovableBounds> boundsList = new List<MovableBounds>();
            foreach (var movable in movableList)
            {
                if (CheckMovableAndAddBoundsToList(movable, boundsList, out var movePos))
                {
                    return true;
                }
            }

            return false;
        }
        
        private bool CheckBoundsIntersection(Bounds temporary, List<MovableBounds> checkAgainst)
        {
            return CheckIfIntersectsAnyBounds(checkAgainst.Select(reg => reg.bounds), temporary, out _);
        }

        /// <summary>
        /// A point is inside when it lies on the right side of every corner-to-next-corner edge,
        /// with the last corner wrapping to index 0. With no corners the loop does not run and the
        /// result is true.
        /// </summary>
        private bool IsInsideEdges(Vector3 position)
        {
            for (int i = 0; i < spawnpointEdges.Length; i++)
            {
                var point1 = spawnpointEdges[i].position;
                var point2 = i + 1 < spawnpointEdges.Length ? spawnpointEdges[i + 1].position : spawnpointEdges[0].position;
                if (!point1.IsOnTheRightSideOfEdge(point2, position)) return false;
            }
            return true;
        }

        /// <summary>
        /// With fewer than four corners these edge checks return false.
        /// </summary>
        private bool IsOnTheRightSideOfBottomEdge(Vector3 position)
        {
            if (spawnpointEdges.Length < 4) return false;
            var point1 = spawnpointEdges[1].position;
            var point2 = spawnpointEdges[2].position;
            return point1.IsOnTheRightSideOfEdge(point2, position);
        }

        private bool IsOnTheRightSideOfLeftEdge(Vector3 position)
        {
            if (spawnpointEdges.Length < 4) return false;
            var point1 = spawnpointEdges[2].position;
            var point2 = spawnpointEdges[3].position;
            return point1.IsOnTheRightSideOfEdge(point2, position);
        }

        private Vector3 GetStartingEdge()
        {
            return spawnpointEdges[0].position;
        }
        
        
        /// <summary>
        /// Returns a candidate center and whether it is usable; movableBounds is the footprint at
        /// the rotation the item will have after the move.
        /// </summary>
        protected Vector3 CalculatePossibleDestination(IMovable movable, out bool CanBeMoved, out Bounds movableBounds, List<MovableBounds> customAdditional = null)
        {
            var tempMovable = movable;
            var movableEndRotation = tempMovable.GetMoveEndRotation(this);
            movableBounds = tempMovable.RotatedBoundsSpecificRotation(movableEndRotation);
            
            var checkAgainst = Movables.Select(reg => new MovableBounds {movable = reg, bounds = reg.PhysicsController.CurrentRenderer.bounds})
                .ToList();
            if (customAdditional != null)
            {
                checkAgainst.AddRange(customAdditional);
            }
            bool hasRegisteredMovables = checkAgainst.Any(regMovable => regMovable.movable.AssetId == tempMovable.AssetId);
            
            CanBeMoved = true;
            var position = GetStartingEdge();
            var taken = true;
            
            // Try to find a spot next to another one
            if (hasRegisteredMovables)
            {
                // The candidate, sized like the new item, is moved behind and in front along
                // transform.forward, then left and right along transform.right. A side is tried
                // only while no free spot is known and only if its center is inside the outline.
                var temporaryMovable = new Bounds(Vector3.zero, movableBounds.size);
                foreach (var taco in checkAgainst.Where(regMovable => regMovable.movable.AssetId == tempMovable.AssetId))
                {
                    var tacoBounds = taco.bounds;
                    var offsetZ = (tacoBounds.extents.z + temporaryMovable.extents.z + objectSeperation) * transform.forward;
                    if (IsInsideEdges(tacoBounds.center - offsetZ))
                    {
                        temporaryMovable.center = tacoBounds.center - offsetZ;
                        taken = CheckBoundsIntersection(temporaryMovable, checkAgainst);
                    }
                    if (taken && IsInsideEdges(tacoBounds.center + offsetZ))
                    {
                        temporaryMovable.center = tacoBounds.center + offsetZ;
                        taken = CheckBoundsIntersection(temporaryMovable, checkAgainst);
                    }
                    
                    var offsetX = (tacoBounds.extents.z + temporaryMovable.extents.z + objectSeperation) * transform.right;
                    if (taken && IsInsideEdges(tacoBounds.center - offsetX))
                    {
                        temporaryMovable.center = tacoBounds.center - offsetX;
                        taken = CheckBoundsIntersection(temporaryMovable, checkAgainst);
                    }
                    if (taken && IsInsideEdges(tacoBounds.center + offsetX))
                    {
                        temporaryMovable.center = tacoBounds.center + offsetX;
                        taken = CheckBoundsIntersection(temporaryMovable, checkAgainst);
                    }
                    
                }

                if (!taken)
                {
                    // x and z come from the free neighbour spot, but the height comes from corner
                    // 0, and the point is rejected if it lies outside the outline.
                    position = new Vector3(temporaryMovable.center.x, position.y, temporaryMovable.center.z);
                    if (!IsInsideEdges(position))
                    {
                        taken = true;
                    }
                }
            }
            
            // If everything fails, start from the corner and go in a row
            if (taken)
            {
                position = GetStartingEdge();
                var offsetZ = movableBounds.extents.z * transform.forward;
                var offsetX = movableBounds.extents.x * transform.right;
                position -= offsetX;
                position -= offsetZ;
                var col = 0;
                var searchBounds = new Bounds(position, movableBounds.size);
                do
                {
                    taken = CheckIfIntersectsAnyBounds(checkAgainst.Select(reg => reg.bounds), searchBounds, out _);
                    if(taken)
                        position -= offsetZ;
                    else
                    {
                        // A free spot is accepted only once its center is right of edge 1→2. If it
                        // is free but not past that edge, the row restarts at the next column
                        // offset along -right, with taken set again.
                        if (IsOnTheRightSideOfBottomEdge(searchBounds.center)) break;
                        col++;
                        position = GetStartingEdge();
                        position -= offsetZ;
                        position -= offsetX * col;
                        taken = true;
                    }
                    searchBounds = new Bounds(position, movableBounds.size);
                } while (IsOnTheRightSideOfLeftEdge(searchBounds.center) && taken && col < 100f);
            }
            CanBeMoved = !taken;
            // Raises the result by half the item's height, so it is a center rather than a surface
            // point.
            position.y += tempMovable.LocalSpaceBounds.extents.y;
            return position;
        }
        
        /// <summary>
        /// Only horizontal overlap counts, because the tested box is moved to each stored box's
        /// center height first. The change is local because Bounds is a struct passed by value.
        /// Returns on the first hit.
        /// </summary>
        private bool CheckIfIntersectsAnyBounds(IEnumerable<Bounds> bounds, Bounds boundsToCheck, out Bounds intersectedBounds)
        {
            intersectedBounds = default;
            foreach (var reg in bounds)
            {
                boundsToCheck.center = new Vector3(boundsToCheck.center.x, reg.center.y, boundsToCheck.center.z);
                if (reg.Intersects(boundsToCheck))
                {
                    intersectedBounds = reg;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A container or baking form passes when any one item in it fits. For a single item,
        /// WhereTo moves to the computed spot even when the item does not fit.
        /// </summary>
        protected override bool CheckMove(IMovable movable)
        {
            if (movable is Container container)
                return CheckIfAnyMovableCanFit(container.MovablesRecursive);
            
            if (movable is IBakingForm bakingForm)
                return CheckIfAnyMovableCanFit(bakingForm.DoughSlots.Select(slot => (IMovable)slot.CurrentCake).ToList());

            var pos = CalculatePossibleDestination(movable, out var canMove, out _);
            WhereTo.position = pos + new Vector3(0, WhereToYOffset, 0);
            return canMove;
        }
        
        #endregion

        /// <summary>
        /// Draws the outline as a closed loop; any exception, such as from an unassigned corner,
        /// just ends the drawing.
        /// </summary>
        protected void OnDrawGizmosSelected()
        {
            try
            {
                
                Gizmos.color = Color.green;
                for (int i = 0; i < spawnpointEdges.Length; i++)
                {
                    if (i < spawnpointEdges.Length - 1)
                    { 
                        Gizmos.DrawLine(spawnpointEdges[i].position, spawnpointEdges[i + 1].position);
                    }
                    else
                    {
                        Gizmos.DrawLine(spawnpointEdges[i].position, spawnpointEdges[0].position);
                    }
                }
                Gizmos.color = Color.white;
            }
            catch { }
        }
    }
}

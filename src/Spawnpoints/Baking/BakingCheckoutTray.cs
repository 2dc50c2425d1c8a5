/*
 * Controls what a baking checkout tray accepts and where items land on it. Cakes are turned away
 * when their stack top is blocked or when a box the size of the whole stack would hit any collider
 * at the drop point. Empty baking forms are refused as destinations. Each accepted item's bounds
 * are added to a shared list so later placements in the same pass avoid it.
 */
using Baking;
using LanleTix;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Spawnpoints.Baking
{
    class BakingCheckoutTray : BoundsSpawnpoint
    {
        /// <summary>
        /// Last box tested by CheckCakeHeight, kept only for drawing in the editor.
        /// </summary>
        private Bounds toDraw = new Bounds();

        public override bool ClearOnDetachFromContainer => false;
        protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
        {
            var bakingService = Game.Services.GetService<BakingService>();
            // Raised before any checks, so clicks are reported even when the item is then refused;
            // the null-conditional calls allow a missing service.
            bakingService?.OthersEvents?.NotifyBoundsSpawnpointClicked(movable);
            var cake = movable as Cake;
            if (cake != null)
            {
                // The blocking check is made on the top cake of the stack, not on the cake that
                // was clicked.
                if (cake.StackingComponent.StackTopCake.StackingComponent.StackBlockedByItem)
                    return;
                if (!CheckCakeHeight(movable))
                {
                    return;
                }
            }
            base.DetermineWhatToDoWithMovable(movable, callback);
        }

        protected override bool IsProperMovableDestination()
        {
            IMovable movableToCheck = Player.Me.ActiveMovable;
            if (movableToCheck.IsNull())
            {
                return base.IsProperMovableDestination();
            }
            // A form whose dough slot holds no cake, or a multi-form with every slot empty, cannot
            // go onto the tray.
            if (movableToCheck is ContainerBakingForm formBaker && formBaker.DoughSlot.CurrentCake.IsNull())
            {
                return false;
            }
            if (movableToCheck is DummyBakingForm multiformBaker)
            {
                if (multiformBaker.DoughSlots.All(x => x.CurrentCake.IsNull()))
                {
                    return false;
                }
            }
            return base.IsProperMovableDestination();
        }

        protected override bool CheckMovableAndAddBoundsToList(IMovable movableToCheck, List<MovableBounds> boundsToCheckAgainst, out Vector3 movePos)
        {
            movePos = Vector3.zero;
            if (SpawnPoint.CheckDestination(movableToCheck, this, false))
            {
                bool isCorrectPlaceToMove = false;
                Bounds finalMovableBoundsSize;
                if (!CheckCakeHeight(movableToCheck))
                {
                    return false;
                }
                movePos = CalculatePossibleDestination(movableToCheck, out isCorrectPlaceToMove, out finalMovableBoundsSize, boundsToCheckAgainst);

                if (isCorrectPlaceToMove)
                {
                    // Stores the final bounds at the chosen position so the next item checked
                    // against this list is placed clear of it.
                    boundsToCheckAgainst.Add(new MovableBounds() { movable = movableToCheck, bounds = new Bounds(movePos, finalMovableBoundsSize.size)});

                    return true;
                }
            }

            return false;
        }

        public bool CheckCakeHeight(IMovable movableToCheck)
        {
            if (movableToCheck is Cake cake)
            {
                // Uses the bounds of the whole stack, so a tall stack needs room for all its
                // cakes.
                Bounds cakeBounds = cake.StackingComponent.CurrentStackBounds();
                Vector3 pos = whereToMove.position;
                // Raises the centre by half the height so the bottom of the box sits on the drop
                // point.
                pos.y += cakeBounds.extents.y;

                toDraw = new Bounds(pos, cakeBounds.size);

                // Tests every layer (~0) and ignores triggers; any solid overlap means there is no
                // room. Non-cakes always pass.
                if (Physics.CheckBox(pos, cakeBounds.extents, Quaternion.identity, ~0, QueryTriggerInteraction.Ignore))
                {
                    return false;
                }
            }

            return true;
        }

        void OnDrawGizmos()
        {
            OnDrawGizmosSelected();

            if (toDraw != null)
            {
                Gizmos.DrawCube(toDraw.center, toDraw.size);
            }
        }
    }
}

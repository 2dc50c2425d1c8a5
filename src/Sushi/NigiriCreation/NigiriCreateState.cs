/*
 * Lets the player turn portions of a cooked rice blob into nigiri, placing one on each empty slot
 * of the stand, and then hands off to shaping. On enter it outlines the starting blob, shows the
 * cursor and puts a hologram on the first empty slot. Each update can do three things: a left
 * click switches to another hovered cooked-rice blob that has enough quantity, the create input
 * spawns a nigiri, and a right click leaves. A spawn locks the state, moves the new nigiri to the
 * current slot, takes its mass from the blob, and switches to the best remaining blob if this one
 * runs short. The move callback then unlocks the state and either advances to the next empty slot
 * or changes to shaping.
 */
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;
using static LanleTix.FSM;

namespace Sushi.NigiriCreation
{
    [UsedImplicitly]
    public class NigiriCreateState : State
    {
        /// <summary>
        /// Shared context that supplies the stand and product providers. It is passed unchanged
        /// into NigiriShapingState on every transition.
        /// </summary>
        private readonly CreationStateContext context;

        /// <summary>
        /// Most recently spawned nigiri. On exit it becomes the initial selection, so the next
        /// state starts on it.
        /// </summary>
        private Nigiri spawnedNigiri;
        /// <summary>
        /// Target slot for the next spawn. It becomes null when GetNextEmpty finds no slot, which
        /// is why OnExit checks it.
        /// </summary>
        private SpawnPoint currentSpawnPoint;

        /// <summary>
        /// Blob that rice is taken from. RefreshCurrentRiceBlob can replace it with whatever the
        /// best-quality helper outputs, so it may be null.
        /// </summary>
        private BlobProductPart currentRiceBlob;
        /// <summary>
        /// True from a spawn until one of the move callbacks runs. While it is set, OnUpdate
        /// ignores all input.
        /// </summary>
        private bool isLocked;

        private NigiriCreationStand Stand => context.Stand;

        public NigiriCreateState(FSM fsm, CreationStateContext context, BlobProductPart currentRiceBlob) : base(fsm)
        {
            this.context = context;
            this.currentRiceBlob = currentRiceBlob;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            ShowCurrentRiceBlobOutline();

            Stand.InteractionComponent.ShowVirtualCursor();

            currentSpawnPoint = Stand.SlotSpawnPointManager.GetFirstEmpty();
            Stand.ActivateHologramForSlot(currentSpawnPoint);
        }

        public override void OnExit()
        {
            base.OnExit();

            Stand.InteractionComponent.HideVirtualCursor();

            if (spawnedNigiri != null)
            {
                // The predicate matches only the nigiri this state spawned last, so that nigiri
                // becomes the selection.
                Stand.InteractionComponent.SetInitialSelectedNigiri(x => x == spawnedNigiri);
            }

            if (currentSpawnPoint != null)
            {
                Stand.DeactivateHologramForSlot(currentSpawnPoint);
            }

            if (currentRiceBlob != null)
            {
                HideCurrentRiceBlobOutline();
            }
        }

        public override void OnUpdate()
        {
            if (isLocked)
            {
                return;
            }

            HandleRiceBlobSelection();
            HandleCreation();
            HandleExiting();
        }

        private void ShowCurrentRiceBlobOutline()
        {
            currentRiceBlob.ShowOutline(true);
        }

        private void HideCurrentRiceBlobOutline()
        {
            currentRiceBlob.ShowOutline(false);
        }

        private void HandleRiceBlobSelection()
        {
            if (!TryGetValidHoveredRiceBlob(out var newBlob))
            {
                return;
            }

            // The old blob's outline is hidden before the switch, so only one blob is outlined at
            // a time.
            if (Game.Input.LeftClick.GetButtonDown(true, "decorate_with_this"))
            {
                HideCurrentRiceBlobOutline();
                currentRiceBlob = newBlob;
                ShowCurrentRiceBlobOutline();
            }
        }

        private bool TryGetValidHoveredRiceBlob(out BlobProductPart result)
        {
            // The `as` cast yields null for hovered clickables that are not blobs, and those fail
            // the check below.
            result = Stand.InteractionComponent.CurrentHoveredClickable as BlobProductPart;

            // A blob qualifies only if it holds enough for one nigiri and its ID is configured as
            // cooked rice.
            if (result != null && 
                NigiriStandHelpers.HasEnoughQuantityToCreateNigiri(result) && 
                Game.Configurations.Sushi.Rice.IsCookedRice(result.ID))
            {
                return true;
            }

            // Clears the out value so callers never receive a rejected blob.
            result = null;
            return false;
        }

        private void HandleCreation()
        {
            if (!TriggeredCreateInput())
            {
                return;
            }

            SpawnNigiriForCurrentSlot();
        }

        private bool TriggeredCreateInput()
        {
            return Game.Input.SpecialAction.GetButtonDown(true, "create_nigiri");
        }

        private void SpawnNigiriForCurrentSlot()
        {
            // The lock is taken first, so no selection, spawn or exit input acts before the move
            // callback.
            isLocked = true;
            // The order matters: the spawn reads the blob's position and stats before any mass is
            // removed. The subtraction then uses the spawned quantity, and the refresh checks what
            // is left afterwards.
            SpawnNigiriWithDelayedVisualRefresh();
            MoveSpawnedNigiriToSlot();
            SubtractSpawnedNigiriQuantityFromRiceBlob();
            RefreshCurrentRiceBlob();
        }

        private void SpawnNigiriWithDelayedVisualRefresh()
        {
            var position = currentRiceBlob.transform.position;
            spawnedNigiri = SushiHelpers.SpawnNigiri(position, currentRiceBlob.stats);
            // TriggerBlendTextures runs on the next frame rather than right after spawning.
            Game.Coroutines.StartWaitForNextFrame(
                () => { spawnedNigiri.TriggerBlendTextures(); }
            );
        }

        private void MoveSpawnedNigiriToSlot()
        {
            // The nigiri moves from the blob's position, where it spawned, to the current slot.
            // One of the two handlers runs afterwards and releases the lock.
            Stand.SlotSpawnPointManager.TryMoveMovableToSlot(
                spawnedNigiri,
                spawnedNigiri.transform.position,
                currentSpawnPoint,
                HandleOnNigiriMoveSuccessful,
                HandleOnNigiriMoveUnsuccessful);
        }

        private void SubtractSpawnedNigiriQuantityFromRiceBlob()
        {
            BlobProductHelpers.RemoveMassFromBlob(
                currentRiceBlob, spawnedNigiri.stats.quantity, out var hideOutlineNeeded);
            // When the helper sets hideOutlineNeeded, the blob is removed from its provider's
            // existing instances.
            if (hideOutlineNeeded && context.Products.TryGetProvider(currentRiceBlob.ID, out var provider))
            {
                provider.RemoveExistingInstance(currentRiceBlob);
            }
        }

        private void RefreshCurrentRiceBlob()
        {
            // The current blob is kept while it can still make another nigiri.
            if (NigiriStandHelpers.HasEnoughQuantityToCreateNigiri(currentRiceBlob))
            {
                return;
            }

            currentRiceBlob.ShowOutline(false);

            // The out argument always overwrites currentRiceBlob, whether or not a blob was found.
            // The success handler checks it for null.
            NigiriStandHelpers.TryGetBestQualityRiceBlobForToCreateNigiri(context.Products,
                out currentRiceBlob);
        }

        private void HandleOnNigiriMoveSuccessful()
        {
            isLocked = false;
            Stand.DeactivateHologramForSlot(currentSpawnPoint);

            // The state stays only while rice is left and another slot is empty. For example, with
            // empty slots A and B, the first spawn fills A and the hologram moves to B; after B,
            // GetNextEmpty returns null and the state changes to shaping.
            if (currentRiceBlob != null && TrySelectNextSlot())
            {
                Stand.ActivateHologramForSlot(currentSpawnPoint);
                return;
            }

            fsm.ChangeState(new NigiriShapingState(fsm, context));
        }

        private bool TrySelectNextSlot()
        {
            // Null is stored here too, and OnExit's null check relies on that.
            currentSpawnPoint = Stand.SlotSpawnPointManager.GetNextEmpty(currentSpawnPoint);
            return currentSpawnPoint != null;
        }

        private void HandleOnNigiriMoveUnsuccessful()
        {
            // On failure the state unlocks, hides the hologram and goes to shaping, as when no
            // slot is left.
            isLocked = false;
            Stand.DeactivateHologramForSlot(currentSpawnPoint);
            Debug.LogError("This shouldn't happen.");
            fsm.ChangeState(new NigiriShapingState(fsm, context));
        }

        private void HandleExiting()
        {
            // If any slot already holds a nigiri, right click goes to shaping. With no filled
            // slot, right click leaves through the base Exit.
            if (Stand.SlotSpawnPointManager.HasAnyFilledSpawnPoint())
            {
                if (Game.Input.RightClick.GetButtonDown(true, "shape_nigiri"))
                {
                    fsm.ChangeState(new NigiriShapingState(fsm, context));
                }
            }
            else
            {
                if (Game.Input.RightClick.GetButtonDown(true, "pizza_exit_decorate"))
                {
                    Exit();
                }
            }
        }
    }
}

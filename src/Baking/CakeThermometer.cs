/*
 * A hand-held tool that measures a cake's bake level. Triggering it on a cake moves it onto the
 * top cake of that stack, parents it there and blocks further stacking. It then rotates a pointer
 * to show the ratio of bake points to optimal bake points. Picking it up again reverses each of
 * those steps and starts a cooldown that holds the reading and then eases the pointer back to
 * rest. At most one pointer coroutine runs at a time, tracked in currentRoutine.
 */
using System.Collections;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Measures current heat of a cake
    /// </summary>
    internal class CakeThermometer : MovableTool
    {
        //Fields
        [SerializeField] private Transform pointerTransform;
        /// <summary>
        /// Seconds the last reading is held after the tool is picked off a cake, before the pointer
        /// starts returning.
        /// </summary>
        [SerializeField] private float temperatureHoldTime = 10f;
        [SerializeField] private float perfectAngle = 180f;
        /// <summary>
        /// Seconds used both to swing the pointer toward the reading and to swing it back to rest.
        /// </summary>
        [SerializeField] private float gatherHeatTime = 3f;

        /// <summary>
        /// Upper clamp for the pointer's z angle, captured in the editor through the "Save Max
        /// Rotation" context menu.
        /// </summary>
        [SerializeField] private Quaternion maxRotation = new Quaternion();
        [SerializeField] private Collider[] collidersToDeactivateWhenInCake;

        /// <summary>
        /// Non-null only while attached; the heat coroutine keeps updating for as long as this is
        /// set.
        /// </summary>
        private Cake currentCake;

        private Coroutine currentRoutine;

        // Methods
        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
        }

        public static CakeThermometer IsCakeThermometerInHand()
        {
            if (Player.Me.ActiveMovable != null)
            {
                if(Player.Me.ActiveMovable is CakeThermometer cakeThermometer)
                {
                    return cakeThermometer;
                }
            }

            return null;
        }

        public static bool IsCakeThermometerActionAvailable(Cake cake)
        {
            if (cake == null)
            {
                return false;
            }

            // Eligibility is judged on the top of the stack, not on the cake passed in. A top cake
            // that can't interact or already carries decorations refuses the thermometer.
            Cake stackTop = cake.StackingComponent.StackTopCake;
            if (stackTop.StackingComponent.CanInteractWithStackingItem == false || stackTop.DecorationComponent.Decorations.AttachedItemsCollection.Count > 0)
            {
                return false;
            }

            return true;
        }

        public static bool TryTriggerThermometerAction(Cake cake)
        {
            CakeThermometer cakeThermometer = IsCakeThermometerInHand();
            if (cakeThermometer == null || IsCakeThermometerActionAvailable(cake) == false)
            {
                return false;
            }

            // Returns true once the move is requested. The actual attach runs later in the move
            // callback and can still bail out there.
            cakeThermometer.TryAttachToCake(cake);

            return true;
        }

        public override SpawnPoint OnPick(SpawnPoint where)
        {
        
            // The order matters. The stack is unblocked and the tool detached before currentCake
            // is cleared, because both steps read it.
            if (currentCake != null)
            {
                // Return cake to regular state
                currentCake.StackingComponent.StackTopCake.StackingComponent.StackBlockedByItem = false;
                base.PhysicsController.MovableBackup.Detach();
                SetIgnoreCollision(currentCake, false);
                StopCurrentAndStartNewRoutine(TriggerCooldown());
                currentCake = null;
            }

            return base.OnPick(where);
        }

        public void TryAttachToCake(Cake cake)
        {
            Cake top = cake.StackingComponent.StackTopCake;
            if (top != null)
            {
                // AttachToCake runs only after the move to the stack's spawn point completes. It
                // gets the top cake captured at request time.
                LanleTix.Singleton<ActionsManager>.Me.Move(this, top.StackingComponent.GetStackSpawnPoint(), () => AttachToCake(top));
            }
        }

        private IEnumerator TriggerCalculateHeat()
        {
            float elapsedTime = 0f;
            var startingValue = pointerTransform.localRotation.eulerAngles.z;
            while (currentCake != null)
            {
                elapsedTime += Time.deltaTime;
                // Maps bake progress to an angle, for example 50 bake points of 100 optimal with
                // perfectAngle 180 gives 90 degrees.
                float calculatedTemp = currentCake.BakePoints / currentCake.BakingParameters.OptimalBakePoints * perfectAngle;
                // Mathf.Lerp clamps its factor to 1. After gatherHeatTime the pointer therefore
                // tracks the live reading directly.
                Quaternion finalRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(startingValue, calculatedTemp, elapsedTime / gatherHeatTime));
                pointerTransform.localRotation = finalRotation;

                // eulerAngles.z is reported in the 0 to 360 range, so the clamp compares angles
                // within that range.
                if (pointerTransform.localRotation.eulerAngles.z > maxRotation.eulerAngles.z)
                {
                    pointerTransform.localRotation = maxRotation;
                }

                yield return null;
            }

            currentRoutine = null; //end of coroutine
        }

        private IEnumerator TriggerCooldown()
        {
            float elapsedTime = 0f;
            // The cooldown starts from the rotation the pointer had when it began, so the held
            // reading is what eases back.
            var startingRotation = pointerTransform.localRotation;
            while (elapsedTime < temperatureHoldTime)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            elapsedTime = 0f;
            while (elapsedTime < gatherHeatTime)
            {
                elapsedTime += Time.deltaTime;
                pointerTransform.localRotation = Quaternion.Lerp(startingRotation, Quaternion.identity, elapsedTime / gatherHeatTime);
                yield return null;
            }

            // Sets exact identity so the next measurement starts from rest.
            ResetPointerRotation();
            currentRoutine = null; //end of coroutine
        }

        private void ResetPointerRotation()
        {
            pointerTransform.localRotation = Quaternion.identity;
        }

        private void AttachToCake(Cake cake)
        {
            // Cake is destroyed or under other cake
            if (cake.StackingComponent.StackTopCake.StackingComponent.CanInteractWithStackingItem == false)
            {
                // Leaves the tool wherever the move placed it, without attaching or blocking the
                // stack.
                return;
            }

            currentCake = cake;

            // Prevents placing other cake above it
            cake.StackingComponent.StackTopCake.StackingComponent.StackBlockedByItem = true;

            // Move with cake
            PhysicsController.MoveRigidbody.isKinematic = true;
            PhysicsController.MovableBackup.Attach(cake.transform);

            // Sinks the tool into the cake along the cake's up axis by 70% of the top cake's local
            // height, for example 0.14 units for a height of 0.2.
            transform.position -= cake.transform.up * (0.7f * cake.StackingComponent.StackTopCake.LocalSpaceBounds.size.y);

            SetIgnoreCollision(cake, true);
            StopCurrentAndStartNewRoutine(TriggerCalculateHeat());
        }

        private void StopCurrentAndStartNewRoutine(IEnumerator newRoutine)
        {
            if (currentRoutine != null)
            {
                StopCoroutine(currentRoutine);
                currentRoutine = null;
            }

            // Starting any routine first stops the previous one, so heat and cooldown never fight
            // over the pointer.
            currentRoutine = StartCoroutine(newRoutine);
        }

        private void SetIgnoreCollision(Cake cake, bool ShouldIgnore)
        {
            foreach (Collider collider in collidersToDeactivateWhenInCake)
            {
                // Collider ignore did not work well. Disabling them for time of measuring cake heat.
                // Thermometer positioning is set for place where it does not cause issue with players finger.
                collider.enabled = !ShouldIgnore;
            }
        }

        /// <summary>
        /// Editor-only helpers for capturing and previewing the pointer clamp.
        /// </summary>
        [ContextMenu("Save Max Rotation")]
        private void SetMaxRotation()
        {
            maxRotation = pointerTransform.localRotation;
        }

        [ContextMenu("Apply Max Rotation")]
        private void ApplyMaxRotation()
        {
            pointerTransform.localRotation = maxRotation;
        }
    }
}

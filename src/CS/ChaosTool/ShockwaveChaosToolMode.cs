/*
 * Charges and fires a cone-shaped shockwave from shockwaveBeginPosition. A left click starts the
 * charge at zero. Each hold frame raises the charge toward 1. Release turns the charge into an
 * angle, a length and a force through three animation curves. The release first gathers colliders
 * inside a sphere of that length and within half the angle of the forward direction. It then
 * destroys, damages and pushes what it found. The charge value also chooses the cursor and drives
 * the particle visuals.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.ChaosTool
{
    public class ShockwaveChaosToolMode : ChaosToolMode
    {
        #region Fields

        [SerializeField]
        private string id;
        [SerializeField]
        private string chargeAudio;
        [SerializeField]
        private string shootAudio;
        [SerializeField]
        private Transform shockwaveBeginPosition;
        [SerializeField]
        private AnimationCurve shockwaveAngleByInput;
        [SerializeField]
        private AnimationCurve shockwaveLengthByInput;
        [SerializeField]
        private AnimationCurve shockwaveForceByInput;
        /// <summary>
        /// Charge gained per second. For example, 0.1 needs 10 seconds of holding to reach full
        /// charge, and HandleModeEnter uses 1 / 0.1 = 10 seconds as the charge cursor's animation
        /// time.
        /// </summary>
        [SerializeField]
        private float inputIncreaseSpeed = 0.1f;
        [SerializeField]
        private float upwardForceMultiplier = 3f;
        [SerializeField]
        private float maximumUpwardForce = 1.5f;
        [SerializeField]
        private float destructibleBaseForceMultiplier = 10f;
        [SerializeField]
        private LayerMask shockwaveLayerMask = ~0;
        [SerializeField]
        protected CustomCursor chargeCursor;
        [SerializeField]
        protected CustomCursor holdCursor;
        [SerializeField]
        private ShockwaveChaosToolModeVisuals visualsController;

        /// <summary>
        /// Replaced with a new array by each OverlapSphere call; the starting empty array keeps it
        /// non-null before the first shot.
        /// </summary>
        private Collider[] collidersInRange = new Collider[0];
        /// <summary>
        /// A set, so a collider can be listed only once per shot; it is cleared at the start of
        /// each gathering pass.
        /// </summary>
        private readonly HashSet<Collider> collidersToProcess = new HashSet<Collider>();

        private float currentInput;

        #endregion

        #region Properties

        public override string Id => id;
        public override bool LeftClickEnabled => true;
        public override bool RightClickEnabled => false;
        public override bool CombatModeEnabled => true;
        public override bool LeftHoldEnabled => true;
        public override bool RightHoldEnabled => false;
        /// <summary>
        /// Shows the default cursor at zero charge, the charge cursor while the charge is above 0
        /// and below 1, and the hold cursor once the charge reaches exactly 1.
        /// </summary>
        public override CustomCursor Cursor => currentInput > 0f ? currentInput < 1f ? chargeCursor : holdCursor : cursor;

        #endregion

        #region Methods

        public override void HandleModeEnter()
        {
            GUI.GUIKitchen.Me.customCursors.SetCursorAnimationTime(chargeCursor, 1f / inputIncreaseSpeed);
            visualsController?.HandleModeEnter();
        }

        public override void HandleModeExit()
        {
            visualsController?.HandleModeExit();
        }

        public override void HandleLeftClick()
        {
            currentInput = 0f;
            visualsController?.PlayLoadingParticles();
            MasterAudio.PlaySound3DAtVector3(chargeAudio, shockwaveBeginPosition.position);
        }

        public override void HandleLeftHold()
        {
            // Follows the player's choice of unscaled time, so charging can continue even when
            // time scale is slowed or zero.
            float deltaTime = Player.Me.UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // Clamping stops the charge at 1. Holding longer changes nothing except keeping the
            // hold cursor.
            currentInput = Mathf.Clamp01(currentInput + inputIncreaseSpeed * deltaTime);
            visualsController?.UpdateLoadingParticlesProperties(currentInput);
        }

        public override void HandleLeftRelease()
        {
            visualsController?.StopLoadingParticles();
            visualsController?.PlayShotParticles(currentInput);
            PerformShockwave(currentInput);
            // Resets the charge so the cursor returns to the default one after each shot.
            currentInput = 0f;
        }

        private void PerformShockwave(float shockwaveInput)
        {
            float shockwaveAngle = shockwaveAngleByInput.Evaluate(shockwaveInput);
            float shockwaveLength = shockwaveLengthByInput.Evaluate(shockwaveInput);
            float shockwaveForce = shockwaveForceByInput.Evaluate(shockwaveInput);

            UpdateCollidersToProcess(shockwaveAngle, shockwaveLength);
            ProcessColliders(shockwaveForce, shockwaveLength);

            MasterAudio.PlaySound3DAtVector3AndForget(shootAudio, shockwaveBeginPosition.position);
            // Ends any charge sound still playing once the shot sound starts.
            MasterAudio.StopAllOfSound(chargeAudio);
        }

        private void UpdateCollidersToProcess(float shockwaveAngle, float shockwaveLength)
        {
            collidersToProcess.Clear();
            collidersInRange = Physics.OverlapSphere(shockwaveBeginPosition.transform.position, shockwaveLength, shockwaveLayerMask, QueryTriggerInteraction.Ignore);

            for (int i = 0; i < collidersInRange.Length; i++)
            {
                Collider collider = collidersInRange[i];
                Bounds colliderBounds = collider.bounds;

                // Tests the angle to the centre of the collider's bounds, not to the nearest
                // point, so half the configured angle is the limit on each side. For example, an
                // angle of 90 keeps colliders whose centre lies within 45 degrees of forward.
                if (Vector3.Angle(shockwaveBeginPosition.forward, colliderBounds.center - shockwaveBeginPosition.position) <= shockwaveAngle * 0.5f)
                {
                    collidersToProcess.Add(collider);
                }
            }
        }

        private void ProcessColliders(float shockwaveForce, float shockwaveLength)
        {
            // Per-shot sets so that an object built from several colliders is damaged and pushed
            // only once, even when many of its colliders were hit.
            HashSet<IMovable> processedMovables = new HashSet<IMovable>();
            HashSet<DestructibleBase> processedDestructibleBases = new HashSet<DestructibleBase>();

            foreach (Collider collider in collidersToProcess)
            {
                // IDestructible is looked up on the collider itself, so it is not de-duplicated
                // and each hit collider that carries it is destructed.
                if (collider.TryGetComponent(out IDestructible destructible))
                {
                    destructible.Destruct();
                }

                DestructibleBase destructibleBase = collider.GetComponentInParent<DestructibleBase>();

                if (destructibleBase != null && !processedDestructibleBases.Contains(destructibleBase))
                {
                    // HP loss equals force times the multiplier. For example, a force of 2 with
                    // the default multiplier of 10 removes 20 HP.
                    destructibleBase.CurrentHP -= shockwaveForce * destructibleBaseForceMultiplier;
                    processedDestructibleBases.Add(destructibleBase);
                }

                IMovable movable = collider.GetComponentInParent<IMovable>();

                if (movable != null && movable.PhysicsController != null && !processedMovables.Contains(movable))
                {
                    Rigidbody moveRigidbody = movable.PhysicsController.MoveRigidbody;
                    // Positive only when the body is below the shockwave origin. For example, an
                    // origin at y 1.0 and a body at y 0.5 give 0.5, times 3 is 1.5, which the
                    // clamp keeps at the 1.5 maximum. A body above the origin gets 0.
                    float upwardForce = shockwaveBeginPosition.position.y - moveRigidbody.position.y;

                    upwardForce = Mathf.Clamp(upwardForce * upwardForceMultiplier, 0f, maximumUpwardForce);

                    // Wakes a sleeping rigidbody before the impulse is applied.
                    moveRigidbody.WakeUp();
                    // Scaling the force by mass in Impulse mode gives light and heavy bodies the
                    // same velocity change before distance falloff. The clamped value is passed as
                    // the upwards modifier.
                    moveRigidbody.AddExplosionForce(shockwaveForce * moveRigidbody.mass, shockwaveBeginPosition.position, shockwaveLength, upwardForce, ForceMode.Impulse);
                    processedMovables.Add(movable);
                }
            }
        }
        #endregion
    }
}

/*
 * Keeps gravity off for the movable on this GameObject and for the bone rigidbodies of its
 * JointCorrections component, from Start until the component is destroyed. Start saves the main
 * rigidbody's useGravity value, turns gravity off and subscribes to the PhysicManager gravity
 * event. OnDestroy unsubscribes, puts the saved value back on the main rigidbody and turns bone
 * gravity back on. When the global state becomes NoGravity the component destroys itself, so the
 * restore runs through the same OnDestroy path.
 */
using UnityEngine;

namespace CS.ChaosTool
{
    /// <summary>
    /// Turns gravity off for a movable and its joint bones while it exists. Gravity is restored
    /// when the component is destroyed, including when the global gravity state switches to NoGravity.
    /// </summary>
    public class MovableGravityDisabler : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Read once in Start; when it is null, or has no PhysicsController, the main rigidbody is
        /// skipped both when disabling and when restoring.
        /// </summary>
        private IMovable SelfMovable { get; set; }
        /// <summary>
        /// Holds the main rigidbody's useGravity value from before Start, so OnDestroy puts back
        /// that value rather than forcing it on.
        /// </summary>
        private bool CachedUseGravity { get; set; }
        #endregion

        #region Methods

        protected virtual void Start()
        {
            SelfMovable = GetComponent<IMovable>();

            // The singleton may be absent, in which case no subscription is made and the component
            // only ends when it is destroyed some other way.
            if (LanleTix.Singleton<PhysicManager>.Me != null)
            {
                LanleTix.Singleton<PhysicManager>.Me.GravityStateChanged += HandleOnGravityChanged;
            }

            if (SelfMovable != null && SelfMovable.PhysicsController != null)
            {
                CachedUseGravity = SelfMovable.PhysicsController.MoveRigidbody.useGravity;
                SelfMovable.PhysicsController.MoveRigidbody.useGravity = false;
            }

            ProcessJointCorrectionsOnStart();
        }

        protected virtual void OnDestroy()
        {
            // Unsubscribes only if the manager still exists, so destroying this component after
            // the manager is gone does not fail here.
            if (LanleTix.Singleton<PhysicManager>.Me != null)
            {
                LanleTix.Singleton<PhysicManager>.Me.GravityStateChanged -= HandleOnGravityChanged;
            }

            if (SelfMovable != null && SelfMovable.PhysicsController != null)
            {
                SelfMovable.PhysicsController.MoveRigidbody.useGravity = CachedUseGravity;
            }

            ProcessJointCorrectionsOnDestroy();
        }

        private void HandleOnGravityChanged(GravityState gravityState)
        {
            if (gravityState == GravityState.NoGravity)
            {
                // Removes only this component, not the GameObject, and that triggers OnDestroy,
                // which restores gravity.
                Destroy(this);
            }
        }

        /// <summary>
        /// Finds JointCorrections again on each call rather than caching it. Without that
        /// component, or with a null bone list, nothing is changed.
        /// </summary>
        private void ProcessJointCorrectionsOnStart()
        {
            JointCorrections jointCorrections = GetComponent<JointCorrections>();

            if (jointCorrections == null)
            {
                return;
            }

            if (jointCorrections.BonesRigidbodies != null)
            {
                foreach (Rigidbody boneRigidbodies in jointCorrections.BonesRigidbodies)
                {
                    boneRigidbodies.useGravity = false;
                }
            }
        }

        /// <summary>
        /// Sets every listed bone rigidbody to use gravity, whatever its value was before Start.
        /// </summary>
        private void ProcessJointCorrectionsOnDestroy()
        {
            JointCorrections jointCorrections = GetComponent<JointCorrections>();

            if (jointCorrections == null)
            {
                return;
            }

            if (jointCorrections.BonesRigidbodies != null)
            {
                foreach (Rigidbody boneRigidbodies in jointCorrections.BonesRigidbodies)
                {
                    boneRigidbodies.useGravity = true;
                }
            }
        }

        #endregion
    }
}

/*
 * Carries physics objects along a machine's conveyor while it is switched on. On each physics
 * step, an overlapping collider's movable has its move rigidbody shifted by MoveDirection. When it
 * leaves the trigger it gets a small impulse in the same direction. Switch changes the on state
 * and the belt animation together.
 */
using UnityEngine;

namespace Pizza
{
    public class PizzaDoughMachineConveyorBelt : MonoBehaviour
    {
        public bool IsTurnOn { get; private set; }
        [SerializeField] private float moveSpeed = 0.0025f;
        [SerializeField] private float forceAppliedAfterEndPointReached = 0.01f;

        [SerializeField, HeaderAttribute("[ Animations ]")]
        private Animator machineElementsAnimator;

        [SerializeField] private string conveyorMoveAnimationKey;

        /// <summary>
        /// Per-step offset is the unit forward vector times moveSpeed, e.g. 0.0025 units per
        /// OnTriggerStay call with the default.
        /// </summary>
        public Vector3 MoveDirection => transform.forward.normalized * moveSpeed;

        public void Switch(bool state)
        {
            IsTurnOn = state;
            machineElementsAnimator?.SetBool(conveyorMoveAnimationKey, IsTurnOn);
        }

        private void OnTriggerStay(Collider other)
        {
            // Nothing is pushed while the belt is off, so objects resting on it stay put.
            if (!IsTurnOn)
                return;

            var movable = MovableBackup.TryGetComponent<IMovable>(other.gameObject, true);

            var rigidbody = movable?.PhysicsController?.MoveRigidbody;
            if (rigidbody == null)
                return;

            // Offset is taken from the rigidbody being moved, which may differ from the
            // collider's attached rigidbody.
            rigidbody.MovePosition(rigidbody.position + MoveDirection);
        }

        private void OnTriggerExit(Collider other)
        {
            if (!IsTurnOn)
                return;

            var movable = MovableBackup.TryGetComponent<IMovable>(other.gameObject, true);
            var rigidbody = movable?.PhysicsController?.MoveRigidbody;
            if (rigidbody == null)
                return;
            // The impulse scales MoveDirection again, so the defaults give 0.0025 × 0.01 =
            // 0.000025 along forward.
            rigidbody.AddForce(MoveDirection * forceAppliedAfterEndPointReached, ForceMode.Impulse);
        }
    }
}

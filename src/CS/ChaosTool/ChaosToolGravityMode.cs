/*
 * A bullet mode whose hits toggle a MovableGravityDisabler on the struck object: an existing one
 * is removed, otherwise one is added together with an upward kick. While the cursor is over an
 * IMovable, the mode swaps in a different cursor.
 */
using UnityEngine;

namespace CS.ChaosTool {
	public class ChaosToolGravityMode : BulletChaosToolMode {
		[SerializeField] CustomCursor overMovableCursor;
		[SerializeField] private float disableGravityUpwardForce = 1.0f;

		private bool overMovable;

		public override CustomCursor Cursor {
			get {
				if (!overMovable) {
					return base.Cursor;
				}

				return overMovableCursor;
			}
		}

		public override void HandleHover(Clickable clickable, bool over) {
			Debug.Log("GB: " + over);

			if (over) {
				overMovable = clickable is IMovable;
			}
			else {
				overMovable = false;
			}
		}

		public override void HandleOnTargetReached(Clickable clickable) {
			base.HandleOnTargetReached(clickable);

			var movable = clickable.GetComponent<IMovable>();

			var movableGravityDisabler = clickable.GetComponent<MovableGravityDisabler>();

			if (movableGravityDisabler != null) {
				Destroy(movableGravityDisabler);
			}
			else if (movable != null && movable.PhysicsController != null) {
				// Scaling the impulse by mass makes the velocity change equal to
				// disableGravityUpwardForce whatever the weight; with the default of 1.0, each
				// object gains 1 unit/s upward.
				float force = movable.PhysicsController.MoveRigidbody.mass * disableGravityUpwardForce;

				movable.gameObject.AddComponent<MovableGravityDisabler>();
				movable.PhysicsController.MoveRigidbody.AddForce(Vector3.up * force, ForceMode.Impulse);
			}
		}
	}
}

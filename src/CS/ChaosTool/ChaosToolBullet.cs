/*
 * Moves a spawned projectile toward either a fixed point or a point attached to a moving
 * transform, then runs the caller's callback and destroys its own object. Both entry points start
 * the same coroutine, which eases the position with SmoothDamp each frame, turns to face the
 * target and stops once within 0.1 units.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CS.ChaosTool {
	public class ChaosToolBullet : MonoBehaviour {
		private Vector3 bulletSpeedVec;

		public void SetTarget(Vector3 target, Action onTargetReached, float speed) {
			StartCoroutine(BulletCoroutine(null, target, onTargetReached, speed));
		}

		public void SetTargetTracking(Transform target, Vector3 targetLocalPosition, Action onTargetReached, float speed) {
			StartCoroutine(BulletCoroutine(target, targetLocalPosition, onTargetReached, speed));
		}

		private IEnumerator BulletCoroutine(Transform targetToFollow, Vector3 targetLocalPosition, Action onTargetReached, float speed) {
			Vector3 targetPosition = targetToFollow != null ? targetToFollow.TransformPoint(targetLocalPosition) : targetLocalPosition;

			do {
				// If the tracked object is destroyed, Unity's null check fails and the bullet
				// keeps flying to the last computed point.
				if (targetToFollow != null) targetPosition = targetToFollow.TransformPoint(targetLocalPosition);

				transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref bulletSpeedVec, speed);
				transform.LookAt(targetPosition);

				yield return null;
			} while (Vector3.Distance(transform.position, targetPosition) > 0.1f);

			onTargetReached?.Invoke();

			Destroy(gameObject);
		}
	}
}

/*
 * Fires a projectile from a fixed muzzle point toward the clicked spot, using left click only and
 * running in combat mode. Each accepted shot instantiates a ChaosToolBullet, gives it a target and
 * a completion callback, and plays the optional launch sound and effect. When the bullet arrives,
 * the callback plays the hit sound and effect at the impact point. For shots at a Clickable it
 * then calls HandleOnTargetReached, so subclasses can act on the struck object.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace CS.ChaosTool {
	public class BulletChaosToolMode : ChaosToolMode {
		[SerializeField] private string id;
		public override string Id => id;

		public override bool LeftClickEnabled => true;
		public override bool RightClickEnabled => false;
		public override bool CombatModeEnabled => true;

		public override bool LeftHoldEnabled => false;

		public override bool RightHoldEnabled => false;

		[SerializeField] private string bulletLaunchAudio;
		[SerializeField] private string bulletHitAudio;

		/// <summary>
		/// Passed to the bullet as the SmoothDamp smoothing time, so a larger value makes the
		/// flight slower, not faster.
		/// </summary>
		[SerializeField] private float bulletSpeed;
		[SerializeField] private bool useBulletTrackingMode;

		[SerializeField] private ChaosToolBullet bulletTemplate;
		[SerializeField] private GameObject bulletLaunchVfx;
		[SerializeField] private GameObject bulletHitVfx;

		[SerializeField] private Transform bulletStartPoint;

		public override void HandleLeftClick(Clickable clickable, Vector3 hitPoint) {
			// Without both a template and a start point the click does nothing at all, not even
			// the launch audio or effect.
			if (bulletTemplate != null && bulletStartPoint != null) {
				var chaosToolBullet = Instantiate(bulletTemplate);
				chaosToolBullet.transform.position = bulletStartPoint.position;

				if (!useBulletTrackingMode) {
					chaosToolBullet.SetTarget(hitPoint, () => {
						OnTargetReached(hitPoint);
						HandleOnTargetReached(clickable);
					}, bulletSpeed);
				}

				else {
					// Tracking stores the impact in the object's local space, so if the object
					// moves or turns during flight the bullet follows it and the hit effect spawns
					// at the moved point.
					Vector3 targetLocalPosition = clickable.transform.InverseTransformPoint(hitPoint);

					chaosToolBullet.SetTargetTracking(clickable.transform, targetLocalPosition, () => {
						OnTargetReached(clickable.transform.TransformPoint(targetLocalPosition));
						HandleOnTargetReached(clickable);
					}, bulletSpeed);
				}

				if (!string.IsNullOrEmpty(bulletLaunchAudio)) {
					MasterAudio.PlaySound3DAtTransformAndForget(bulletLaunchAudio, bulletStartPoint);
				}

				if (bulletLaunchVfx != null) {
					Instantiate(bulletLaunchVfx, bulletStartPoint.position, bulletStartPoint.rotation);
				}
			}
		}

		public override void HandleLeftClick(Vector3 hitPoint) {
			if (bulletTemplate != null && bulletStartPoint != null) {
				var chaosToolBullet = Instantiate(bulletTemplate);
				chaosToolBullet.transform.position = bulletStartPoint.position;
				chaosToolBullet.SetTarget(hitPoint, () => {
					OnTargetReached(hitPoint);
				}, bulletSpeed);

				if (!string.IsNullOrEmpty(bulletLaunchAudio)) {
					MasterAudio.PlaySound3DAtTransformAndForget(bulletLaunchAudio, bulletStartPoint);
				}

				if (bulletLaunchVfx != null) {
					Instantiate(bulletLaunchVfx, bulletStartPoint.position, bulletStartPoint.rotation);
				}
			}
		}

		/// <summary>
		/// Empty hook, called after the hit effects only for shots that struck a Clickable;
		/// subclasses override it.
		/// </summary>
		public virtual void HandleOnTargetReached(Clickable clickable) {

		}

		public void OnTargetReached(Vector3 hitPoint) {
			if (!string.IsNullOrEmpty(bulletHitAudio)) {
				MasterAudio.PlaySound3DAtVector3AndForget(bulletHitAudio, hitPoint);
			}

			if (bulletHitVfx != null) {
				Instantiate(bulletHitVfx, hitPoint, Quaternion.identity);
			}
		}
	}
}

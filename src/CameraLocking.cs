/*
 * Moves the main camera onto an ILockableByCameraData target with DOTween and keeps the lock in
 * static state shared by the whole game. LockOn tweens rotation and position together and sets
 * IsLocking while they run. Only when the position tween completes does it record the target as
 * LockedObject and run the callback. Unlock clears the lock and restores player movement, but only
 * for the object currently locked, and it does not move the camera back. The read-only flags
 * combine these states so callers can tell whether a lock is pending, held or blocking clicks.
 */
using DG.Tweening;
using static Stand;
using UnityEngine;


    public static class CameraLocking
    {
        /// <summary>
        /// True from the start of LockOn's tween until Unlock, because LockedObject is only set
        /// once the tween finishes.
        /// </summary>
        public static bool LockedOrLocking => LockedOnObject || IsLocking;
        public static bool LockedOnObject => LockedObject != null;

        /// <summary>
        /// Clicks are blocked for the whole tween. After it ends they stay blocked only if the
        /// locked target sets BlockInput.
        /// </summary>
        public static bool BlockClick => IsLocking || (LockedOnObject && LockedObject.BlockInput) ;

        public static ILockableByCameraData LockedObject { get; private set; }
        public static bool IsLocking { get; private set; }

        public static bool IsLockedOn(ILockableByCameraData lockableByCameraData) {

            // Compares references, and returns false whenever nothing is locked, including for a
            // null argument.
            return LockedObject != null && LockedObject == lockableByCameraData;
        }

        public static void LockOn(this ILockableByCameraData objectToLockOn, float customTime = -1f, System.Action onComplete = null) {

            // Returns while the Stand lock or another camera tween is running, so two tweens
            // cannot compete. An already held lock does not stop a new LockOn.
            if (LockedStand.locking || IsLocking || objectToLockOn == null) {
                return;
            }

            LockedStand.UpdateCameraRotationBackup();

            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;

            // -1 means "use the target's own LockTime": LockOn() on a target with LockTime 1.5
            // tweens for 1.5 s, while LockOn(0.3f) tweens for 0.3 s.
            float time = (customTime != -1f) ? customTime : objectToLockOn.LockTime;
            IsLocking = true;

            //iOS bug fix - position tween before rotation causes rotation change on some iOS
            Camera.main.transform.DORotate(objectToLockOn.DesiredCameraTransform.rotation.eulerAngles, time).SetEase(Ease.OutCubic);
            // Only this tween drives completion. If it is killed before finishing, OnKill clears
            // IsLocking without ever setting LockedObject.
            Camera.main.transform.DOMove(objectToLockOn.DesiredCameraTransform.position, time).SetEase(Ease.OutCubic).OnComplete(LockFinished).OnKill(() =>
            {
                IsLocking = false;
            });

            void
                LockFinished() {
                    // Runs from the position tween's OnComplete, capturing objectToLockOn and
                    // onComplete from the enclosing call.
                    LockedObject = objectToLockOn;
                    IsLocking = false;

                    onComplete?.Invoke();
                    return;
                }
        }

        public static void Unlock(this ILockableByCameraData lockedObject, System.Action onComplete = null) {

            // A different or stale object is ignored, and in that case onComplete is not invoked
            // either.
            if (LockedObject == lockedObject) {
                Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;

                LockedObject = null;

                onComplete?.Invoke();
            }
        }
    }

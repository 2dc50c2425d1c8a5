/*
 * Moves and rotates the main camera onto a stand's camera point with DOTween, tracks which stand
 * holds the camera, and switches stand activity, field of view and sounds around that hand-over.
 * Lock and ForceLock go through ProceedLock, which deactivates the previous LockedStand, tweens
 * the camera and then records this stand in the shared static. A per-instance locking flag is set
 * while such a tween runs and is cleared on completion, so the Try methods refuse to start another
 * move until then.
 */
using DarkTonic.MasterAudio;
using Configuration;
using UnityEngine;
using DG.Tweening;
using LanleTix;
using UnityStandardAssets.CinematicEffects;
using Initialization;

public class Stand : Clickable
{
    /// <summary>
    /// Stand that owns the camera now, shared by all stands and replaced only in ProceedLock.
    /// </summary>
    public static Stand LockedStand;        
    /// <summary>
    /// Field of view captured when a non-player stand takes the camera, used by ChangeActive when
    /// no explicit value is given.
    /// </summary>
    public static float CachedStandFieldOfView;

    [HideInInspector] public bool locking;

    [Header("Stand")]
    public Transform cameraPoint;
    
    public string onLockSound;
    public string onActiveSound;
    public string onInactiveSound;
    /// <summary>
    /// Passed to the outgoing stand's ChangeActive on lock; -1 falls back to
    /// CachedStandFieldOfView.
    /// </summary>
    public float desiredCameraFOv = -1f;

    private Quaternion _cameraRotationBackup;

    public bool IsLocked => LockedStand == this;

    public virtual Transform CameraPoint => cameraPoint;

    public virtual void Start()
    {
        UpdateCameraRotationBackup();
    }


    /// <summary>
    /// With a target, zeroes the radii, focuses on that target and tweens the far and main radii up
    /// to endValue; without one, tweens them to endValue and then disables the effect and clears
    /// its focus.
    /// </summary>
    public void LerpDof(Transform target, float endValue, float time)
    {
        var dof = FpsCamera.Me.GetComponent<DepthOfField>();
        if (dof != null)
        {
            if (target != null)
            {
                dof.nearRadius = 0;
                dof.radius = 0;
                dof.farRadius = 0;
                dof.focusTransform = target;
                dof.enabled = true;
                DOTween.To(() => dof.farRadius, x => dof.farRadius = x, endValue, time).SetUpdate(ContextStrategyController.Me.UseUnscaledTime);
                DOTween.To(() => dof.radius, x => dof.radius = x, endValue, time).SetUpdate(ContextStrategyController.Me.UseUnscaledTime);
            }
            else
            {
                DOTween.To(() => dof.farRadius, x => dof.farRadius = x, endValue, time).SetUpdate(ContextStrategyController.Me.UseUnscaledTime);
                DOTween.To(() => dof.radius, x => dof.radius = x, endValue, time).SetUpdate(ContextStrategyController.Me.UseUnscaledTime).OnComplete(() =>
                {
                    dof.enabled = false;
                    dof.focusTransform = null;
                });
            }
        }
    }

    // lock methods
    public virtual void Lock(Transform customPoint, OnMoveEndCallback onLockEnd = null, float time = 0.7f)
    {
        Lock(time, onLockEnd, customPoint);
    }

    public virtual void Lock(OnMoveEndCallback onLockEnd = null, float time = 0.7f)
    {
        Lock(time, onLockEnd);
    }
    
    public virtual void ForceLock(OnMoveEndCallback onLockEnd = null, float time = 0.7f)
    {
        ForceLock(time, onLockEnd);
    }

    /// <summary>
    /// Ignored while a tween of this stand runs; the flag is cleared by the move's completion, not
    /// the rotation's.
    /// </summary>
    public virtual void TryRotateAndMoveCamera(Transform point, float time = 0.7f, Stand lockedStandCopy = null, OnMoveEndCallback onLockEnd = null)
    {
        if (locking)
        {
            return;
        }

        locking = true;

        RotateCameraInternal(point.rotation, time);

        MoveCameraInternal(point, time, lockedStandCopy, () =>
        {
            locking = false;
            onLockEnd?.Invoke();
        });
    }

    public virtual void TryMoveCamera(Transform point, float time = 0.7f, Stand lockedStandCopy = null, OnMoveEndCallback onLockEnd = null)
    {
        if (!locking)
        {
            ForceMoveCamera(point, time, lockedStandCopy, () =>
            {
                locking = false;
                onLockEnd?.Invoke();
            });
        }
        else
        {
            Debug.Log("Tried to moved locked camera");
            return;
        }
    }

    /// <summary>
    /// Kills every tween on the camera transform, a rotation in progress included, and ignores the
    /// locking flag.
    /// </summary>
    public virtual void ForceMoveCamera(Transform point, float time = 0.7f, Stand lockedStandCopy = null, OnMoveEndCallback onLockEnd = null)
    {
        Camera.main.transform.DOKill();
        MoveCameraInternal(point, time, lockedStandCopy, () =>
        {
            locking = false;
            onLockEnd?.Invoke();
        });
    }

    /// <summary>
    /// With setLock false the rotation neither sets nor clears the flag, so it does not block other
    /// moves.
    /// </summary>
    public virtual void TryRotateCamera(Quaternion rotation, float time = 0.7f, OnMoveEndCallback onLockEnd = null, bool setLock = true)
    {
        if (locking)
        {
            return;
        }

        if (setLock)
        {
            locking = true;
        }

        RotateCameraInternal(rotation, time, () =>
        {
            onLockEnd?.Invoke();
            if (setLock)
            {
                locking = false;
            }
        });
    }

    #region Private methods

    private void RotateCameraInternal(Quaternion rotation, float time = 0.7f, OnMoveEndCallback onLockEnd = null)
    {
        // For the player, the rotation argument is ignored and the camera turns back to the
        // player's stored rotation.
        Camera.main.transform
            .DORotate(this == Player.Me ? Player.Me._cameraRotationBackup.eulerAngles : rotation.eulerAngles, time)
            .SetEase(Ease.InOutSine).SetUpdate(ContextStrategyController.Me.UseUnscaledTime).OnComplete(() =>
            {
                onLockEnd?.Invoke();
            });
    }

    private void MoveCameraInternal(Transform point, float time = 0.7f, Stand lockedStandCopy = null, OnMoveEndCallback onLockEnd = null)
    {
        Camera.main.transform
            .DOMove(point.position, time)
            .SetEase(Ease.InOutSine).SetUpdate(ContextStrategyController.Me.UseUnscaledTime).OnComplete(() =>
            {
                // Order on landing: the old stand's late deactivation, then this stand's late
                // activation, then the caller's callback.
                lockedStandCopy?.ChangeActiveLate(false);
                ChangeActiveLate(true);
                onLockEnd?.Invoke();
            });
    }

    #endregion

    /// <summary>
    /// Does nothing while no stand is locked, so LockedStand has to be set before the first lock
    /// goes through.
    /// </summary>
    protected virtual void ProceedLock(float time, OnMoveEndCallback onLockEnd = null, Transform customPoint = null)
    {
        if (LockedStand == null)
        {
            return;
        }

        // Captured before LockedStand is replaced at the end, so the move's completion can still
        // reach the old stand.
        var newCopy = LockedStand;

        var lockPoint = customPoint == null ? CameraPoint : customPoint;

        // Without any point the camera stays put, yet this stand still becomes LockedStand below.
        if (lockPoint == null)
        {
            LockedStand.ChangeActive(false, time);
        }
        else
        {
            // Skipped for the player so that a value cached on entering a stand survives; entering
            // at 60 caches 60, and returning to a player whose desiredCameraFOv is -1 restores 60.
            if (this != Player.Me)
            {
                CachedStandFieldOfView = Camera.main.fieldOfView;
            }

            if (LockedStand != this)
            {
                LockedStand.ChangeActive(false, time, desiredCameraFOv);
            }

            // Only the stand's own point becomes the camera's parent; a custom point is just moved
            // to.
            if (customPoint == null)
            {
                Camera.main.transform.parent = lockPoint;
            }

            locking = true;

            RotateCameraInternal(lockPoint.rotation, time);

            MoveCameraInternal(lockPoint, time, newCopy, () =>
            {
                locking = false;
                onLockEnd?.Invoke();
            });
        }

        LockedStand = this;

        if (!string.IsNullOrEmpty(onLockSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(onLockSound, transform);
        }
    }

    /// <summary>
    /// Unlike Lock, this also runs when this stand is already locked.
    /// </summary>
    public virtual void ForceLock(float time, OnMoveEndCallback onLockEnd = null, Transform customPoint = null)
    {
        ProceedLock(time, onLockEnd, customPoint);
    }

    public virtual void Lock(float time, OnMoveEndCallback onLockEnd = null, Transform customPoint = null)
    {
        if (LockedStand == this)
        {
            return;
        }

        ProceedLock(time, onLockEnd, customPoint);
    }

    public void UpdateCameraRotationBackup()
    {
        _cameraRotationBackup = Camera.main.transform.rotation;
    }

    /// <summary>
    /// Activation blocks clicks; deactivation allows them and picks an explicit fovToSet, else the
    /// cached value, else the current FOV when that is zero or less, tweening it only on the normal
    /// FPS camera.
    /// </summary>
    public virtual void ChangeActive(bool active, float time, float fovToSet = -1)
    {
        ClickAllowed = !active;
        if (!active)
        {
            var fov = fovToSet != -1 ? fovToSet : CachedStandFieldOfView;
            if (fov <= 0)
            {
                fov = Camera.main.fieldOfView;
            }

            if (Camera.main == FpsCamera.Me.normalCamera)
            {
                FpsCamera.Me.ChangeCamerasFOV(fov, time);
            }
            else
            {
                Camera.main.fieldOfView = fov;
            }

            // On the player, this stores the rotation that a later lock back onto the player
            // returns to.
            UpdateCameraRotationBackup();
        }
        if (active)
        {
            if (!string.IsNullOrEmpty(onActiveSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(onActiveSound, transform);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(onInactiveSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(onInactiveSound, transform);
            }
        }
    }

    public virtual void ChangeActiveLate(bool active)
    {
    }
}

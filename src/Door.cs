/*
 * Drives a clickable door that opens and closes by tweening its local rotation or, when it has a
 * physics body, by a tween or an applied force. A click toggles the door unless a linked drawer is
 * open. Do records the new state and then calls Open or Close, which play sounds, raise events,
 * set Mode and fire a controller rumble. Every door adds itself to a static list in Awake and
 * removes itself on destroy. AfterLoad restores the saved state without animation.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Door : Switch {
    public static List<Door> allDoors = new List<Door>();

    [Header("Door")]
    [SerializeField]
    private List<Drawer> _drawers;
    [SerializeField]
    protected bool _checkDrawers;
    [SerializeField]
    private bool rotateUseQuaternion;
    public Vector3 tweenFrom;

    public Vector3 tweenTo;
    public Transform DoorHandler;
    public Transform PlaceAfterOpen;
    public string openSound;
    public string closeSound;
    public float openSoundDelayTime;
    public float closeSoundDelayTime;
    public Rigidbody doorRigidbody;
    public bool kinematicAfterOpen;
    public bool kinematicAfterClose = true;
    public bool kinematicOpen;
    public Vector3 localOpenForce;
    public Vector3 localOpenForcePosition;
    public float CloseTime = 0.5f;
    private Quaternion startingRotation;
    private Tweener currentTween;

    public bool IsDoorOpened { get; private set; }

    /// <summary>
    /// When a rigidbody is assigned, its transform is returned in place of the base transform.
    /// </summary>
    public override Transform TransformRotateSaveFor {
        get {
            if (doorRigidbody != null) {
                return doorRigidbody.transform;
            }
            return base.TransformRotateSaveFor;
        }
    }

    public override ISavePack SaveYourself() {
        return new DoorSave().Set(this);
    }

    public event Action OnDoorOpen;

    public event Action OnDoorClose;

    public event Action OnDoorCloseRotateEnd;

    /// <summary>
    /// Captured in Awake and snapped back to when a rigidbody close finishes.
    /// </summary>
    Vector3 closedPosition;
    public override void Awake() {
        base.Awake();
        closedPosition = transform.position;
        startingRotation = transform.rotation;
        allDoors.Add(this);
        if (doorRigidbody != null) {
            // A door with a rigidbody starts kinematic, so it stays still until opened.
            SetDoorKinematic(true);
        }
    }

    public virtual void Update() {
        TryDisplayHint();
    }

    protected virtual void TryDisplayHint() {
        if (IsHovered) {
            if ((_checkDrawers && !IsAnyDrawerOpen())
                || !_checkDrawers) {
                Game.Input.LeftClick.ShowUIHint("tut_openclose");
            }
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        allDoors.Remove(this);
    }

    /// <summary>
    /// Acts only on a physics-driven door (rigidbody present and not kinematic) whose state
    /// differs. Mode is bumped one step past the value Open or Close just set.
    /// </summary>
    public void Auto(bool open) {
        if (doorRigidbody != null && !doorRigidbody.isKinematic && open != IsDoorOpened) {
            Do(open);
            Mode++;
        }
    }

    public override void OnLeftClick() {
        if (BlockClickDueToRifle()) {
            return;
        }
        if (LanleTix.Singleton<RepairMode>.Me.IsActive) {
            return;
        }
        base.OnLeftClick();
        ShowOutline(false, false);
        // Same as !_checkDrawers || !IsAnyDrawerOpen(): with checking on, the door stays put while
        // any listed drawer is open. An empty list counts as none open.
        if((_checkDrawers && !IsAnyDrawerOpen())
            || !_checkDrawers) {
            Do(!IsDoorOpened);
        }
    }

    protected bool IsAnyDrawerOpen() {
        return _drawers.Any(x => x.IsDrawerOpen);
    }

    protected void Do(bool open) {
        if (currentTween != null) {
            currentTween.Kill();
            currentTween = null;
        }

        // The state flips before any animation, so IsDoorOpened already holds the target value
        // while the door is still moving.
        IsDoorOpened = open;
        if (open) {
            Open();
        } else {
            // This callback runs only on the rigidbody path of Close, so the position snap and
            // OnDoorCloseRotateEnd never happen for a door without a rigidbody.
            Close(delegate {
                transform.position = closedPosition;
                OnDoorCloseRotateEnd?.Invoke();
            });
        }
    }

    protected virtual void Open(Action onComplete = null) {
        if (!string.IsNullOrEmpty(openSound)) {
            MasterAudio.PlaySound3DAtTransformAndForget(openSound, transform, 1f, null, openSoundDelayTime);
        }
        MovePlayerWhenIsTooClose(PointToMovePlayer, DistanceToMove);
        if (doorRigidbody != null) {
            // With kinematicOpen, the door rotates by a 0.5 s tween while kinematic. It then
            // switches to kinematicAfterOpen with its velocity cleared, so it does not drift.
            if (kinematicOpen) {
                Action rb = delegate {
                    SetDoorKinematic(kinematicAfterOpen);
                    doorRigidbody.velocity = Vector3.zero;
                    onComplete?.Invoke();
                };
                SetDoorKinematic(true);
                if (!rotateUseQuaternion) {
                    doorRigidbody.transform.DOLocalRotate(tweenTo, 0.5f).OnComplete(rb.Invoke);
                }
                else {
                    doorRigidbody.transform.DOLocalRotateQuaternion(Quaternion.Euler(tweenTo), 0.5f).OnComplete(rb.Invoke);
                }
            } else {
                // Otherwise the door is released to physics and pushed. Force and point are given
                // in door-local space and rotated into world space; for example, (0,0,5) on a door
                // turned 90° about Y becomes a world force of (5,0,0).
                SetDoorKinematic(false);
                doorRigidbody.AddForceAtPosition(transform.rotation * localOpenForce, transform.position + transform.rotation * localOpenForcePosition);
            }
        } else {
            // Without a rigidbody, this is a plain 0.2 s local rotation tween.
            transform.DOLocalRotate(tweenTo, 0.2f);
        }
        OnDoorOpen?.Invoke();
        Mode = 0;
        Game.KitchenServices.KitchenInput.ForceFeedbackImpulse(0f, 0.3f, 0.25f);
    }

    public virtual void Close(Action onRotateEnd = null) {
        if (!string.IsNullOrEmpty(closeSound) && transform != null) {
            MasterAudio.PlaySound3DAtTransformAndForget(closeSound, transform, 1f, null, closeSoundDelayTime);
        }
        if (doorRigidbody != null) {
            Action rb = delegate () {
                SetDoorKinematic(kinematicAfterClose);
                doorRigidbody.velocity = Vector3.zero;
                onRotateEnd?.Invoke();
            };
            // Closing is always a kinematic tween of CloseTime seconds, even for doors that opened
            // by force.
            SetDoorKinematic(true);
            if (!rotateUseQuaternion) {
                doorRigidbody.transform.DOLocalRotate(tweenFrom, CloseTime).OnComplete(rb.Invoke);
            } else {
                doorRigidbody.transform.DOLocalRotateQuaternion(Quaternion.Euler(tweenFrom), CloseTime).OnComplete(rb.Invoke);
            }
        } else {
            transform.DOLocalRotate(tweenFrom, 0.2f);
        }
        OnDoorClose?.Invoke();
        Mode = 1;
        Game.KitchenServices.KitchenInput.ForceFeedbackImpulse(0f, 0.3f, 0.25f);
    }

    /// <summary>
    /// Restores a saved door without animation. The open pose is applied only when the door is open
    /// and has a rigidbody; otherwise the rotation is left as found.
    /// </summary>
    public void AfterLoad(bool kinematicDoor, bool isOpened) {
        if (doorRigidbody != null) {
            SetDoorKinematic(kinematicDoor);
        }
        IsDoorOpened = isOpened;
        if (doorRigidbody != null && isOpened) {
            doorRigidbody.transform.localRotation = Quaternion.Euler(tweenTo);
        }
    }

    /// <summary>
    /// Order matters: Unity does not support Continuous detection on kinematic bodies. So the mode
    /// switches to ContinuousSpeculative before kinematic turns on, and back to Continuous only
    /// after it turns off.
    /// </summary>
    void SetDoorKinematic(bool enabled) {
        if (enabled) {
            doorRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            doorRigidbody.isKinematic = true;
        }
        else {
            doorRigidbody.isKinematic = false;
            doorRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }
    }
}

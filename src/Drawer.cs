/*
 * Slides a drawer along one of its rigidbody's local axes and back, with sounds, controller rumble
 * and a collider that blocks the player while the drawer is open. A click toggles it unless a
 * linked door is still closed and unbroken. When canHoldMovableItems is set, collector components
 * feed it lists of items inside. Valid items are parented and made kinematic so they ride along,
 * and any invalid item stops the drawer from closing.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Drawer : Switch {
    enum direction {
        x,
        y,
        z,
    }

    [Header("Drawer")]
    [SerializeField]
    private string _openSound = "FridgeDrawer";
    [SerializeField]
    private string _closeSound = "FridgeDrawer";
    [SerializeField]
    private List<Door> _doors;
    [SerializeField]
    private bool _checkDoors;
    [SerializeField]
    private direction _direction;
    [SerializeField]
    private float _distance;
    [SerializeField]
    private float _duration;
    [SerializeField]
    private GameObject _playerBlockCollider;

    [Header("Drawer Movable Container")]
    [SerializeField]
    private bool canHoldMovableItems;
    /// <summary>
    /// Filled by the valid-item collector while the drawer is open; these items move with it.
    /// </summary>
    private readonly List<MovablePhysics> itemsInDrawer = new List<MovablePhysics>();
    /// <summary>
    /// Filled by the invalid-item collector; any live entry here blocks Close.
    /// </summary>
    private readonly List<MovablePhysics> invalidItems = new List<MovablePhysics>();

    public Rigidbody Rigidbody { get; private set; }

    public override Transform TransformRotateSaveFor {
        // Returning null gives the save no rotation for a drawer.
        get { return null; }
    }

    /// <summary>
    /// Set true as soon as opening starts, but false only when the closing tween completes, so the
    /// drawer counts as open for the whole closing slide.
    /// </summary>
    public bool IsDrawerOpen { get; set; }

    private Tweener _currentTweener;

    public override ISavePack SaveYourself() {
        return new DrawerSave().Set(this);
    }

    public override void Awake() {
        base.Awake();
        Rigidbody = GetComponent<Rigidbody>();
        if (Rigidbody == null) {
            Debug.LogErrorFormat("{0} should have attached Rigidbody component!", gameObject.name);
        }
        if (_playerBlockCollider == null) {
            Debug.LogErrorFormat("{0} should have attached player block collider!", gameObject.name);
        }
    }

    public override void OnLeftClick() {
        if (BlockClickDueToRifle()) {
            return;
        }
        base.OnLeftClick();
        // A click is allowed when checking is off, when no listed door is closed, or when every
        // listed door is broken.
        if (_checkDoors && (!IsAnyDoorClose() || AllDoorDestroy()) ||
            !_checkDoors) {
            DoAction(!IsDrawerOpen);
        }
    }


    private bool IsAnyDoorClose() {
        // A list that is empty or holds only destroyed doors counts as no door closed.
        if (_doors.All(x => x == null)) {
            return false;
        }
        return _doors.Where(x => x != null).Any(x => !x.IsDoorOpened);
    }

    private bool AllDoorDestroy() {
        // True when no live doors remain; each live door must carry DoorDestruction.
        return (_doors.Where(x => x != null).All(x => x.GetComponent<DoorDestruction>().Broken));
    }

    private void DoAction(bool isOpen) {
        // A move already in progress swallows the click, so DoAction never starts overlapping
        // moves.
        if (_currentTweener != null) {
            return;
        }
        if (isOpen) {
            Open(false);
        } else {
            Close();
        }
    }

    /// <summary>
    /// whenLoaded skips sound and rumble, so a saved open drawer is restored silently.
    /// </summary>
    public void Open(bool whenLoaded) {
        if (!whenLoaded) {
            PlaySound(_openSound);
        }
        IsDrawerOpen = true;
        MovePlayerWhenIsTooCloseIgnoringYAxis(PointToMovePlayer, DistanceToMove);
        _playerBlockCollider?.SetActive(true);
        Vector3 newPosition = default(Vector3);
        switch (_direction) {
            case direction.x:
                // The target is the current position plus the chosen local axis, rotated to world
                // and scaled by _distance. Example: _direction z, _distance 0.4 and no rotation
                // moves the drawer from (0,0,0) to (0,0,0.4).
                newPosition = Rigidbody.transform.position +
                    Rigidbody.transform.rotation * new Vector3(1, 0, 0) * _distance;
                break;
            case direction.y:
                newPosition = Rigidbody.transform.position +
                    Rigidbody.transform.rotation * new Vector3(0, 1, 0) * _distance;
                break;
            case direction.z:
                newPosition = Rigidbody.transform.position +
                    Rigidbody.transform.rotation * new Vector3(0, 0, 1) * _distance;
                break;
        }
        // On completion, items are detached and made dynamic again. The loop after OnDrawerOpened
        // clears kinematic on every tracked item, even when canHoldMovableItems is off.
        _currentTweener = Rigidbody.DOMove(newPosition, _duration).OnComplete(delegate() {
            _currentTweener = null;
            OnDrawerOpened();
            foreach (var item in itemsInDrawer) {
                item.MoveRigidbody.isKinematic = false;
            }
        });
        if (!whenLoaded) {
            Game.KitchenServices.KitchenInput.ForceFeedbackImpulse(0f, 0.3f, 0.25f);
        }
    }

    public void Close() {
        // Any invalid item inside cancels the close before sound or motion.
        if (!ValidateItems()) {
            return;
        }
        // Tracked items are frozen before the slide starts, whatever canHoldMovableItems says.
        foreach (var item in itemsInDrawer) {
            item.MoveRigidbody.isKinematic = true;
        }
        PlaySound(_closeSound);
        _playerBlockCollider?.SetActive(false);
        OnDrawerStartedClosing();
        Vector3 newPosition = default(Vector3);
        switch (_direction) {
            case direction.x:
                // Close moves back by the same vector from wherever the drawer is now.
                newPosition = Rigidbody.transform.position -
                    Rigidbody.transform.rotation * new Vector3(1, 0, 0) * _distance;
                break;
            case direction.y:
                newPosition = Rigidbody.transform.position -
                    Rigidbody.transform.rotation * new Vector3(0, 1, 0) * _distance;
                break;
            case direction.z:
                newPosition = Rigidbody.transform.position -
                    Rigidbody.transform.rotation * new Vector3(0, 0, 1) * _distance;
                break;
        }
        _currentTweener = Rigidbody.DOMove(newPosition, _duration).OnComplete(delegate() {
            IsDrawerOpen = false;
            _currentTweener = null;
        });
        Game.KitchenServices.KitchenInput.ForceFeedbackImpulse(0f, 0.3f, 0.25f);
    }

    private void PlaySound(string soundName) {
        if (!string.IsNullOrEmpty(soundName)) {
            MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform, 1f);
        }
    }

    private void Update() {
        if (IsHovered) {
            if (_checkDoors && (!IsAnyDoorClose() ||
             AllDoorDestroy()) ||
            !_checkDoors) {
                // Same gate as OnLeftClick, here used for the hint.
                Game.Input.LeftClick.GetButtonDown(true, "tut_openclose");
            }
        }
    }

    public void AddItemToDrawer(MovablePhysics item) {
        // Duplicates, and items entering a closed drawer, are ignored; accepted items are parented
        // right away.
        if (itemsInDrawer.Contains(item) || !IsDrawerOpen) {
            return;
        }
        item.gameObject.transform.SetParent(transform);
        itemsInDrawer.Add(item);
    }

    public void RemoveItemFromDrawer(MovablePhysics item) {
        itemsInDrawer.Remove(item);
    }

    public void AddInvalidItemToDrawer(MovablePhysics item) {
        if (invalidItems.Contains(item) || !IsDrawerOpen) {
            return;
        }
        invalidItems.Add(item);
    }

    public void RemoveInvalidItemFromDrawer(MovablePhysics item) {
        invalidItems.Remove(item);
    }

    public bool ValidateItems() {
        if (!canHoldMovableItems) {
            return true;
        }
        // The loop runs backward so RemoveAt does not skip entries. Destroyed items are dropped,
        // each remaining one is logged, and only an empty list lets the drawer close.
        for (int i = invalidItems.Count - 1; i >= 0; i--) {
            MovablePhysics wrongItem = invalidItems[i];
            if (wrongItem == null) {
                invalidItems.RemoveAt(i);
                continue;
            }
            Debug.Log("Item " + wrongItem.name + " doesn't fit the drawer!");
        }
        return invalidItems.Count == 0;
    }

    void OnDrawerOpened() {
        if (!canHoldMovableItems) {
            return;
        }
        for (int i = itemsInDrawer.Count - 1; i >= 0; i--) {
            MovablePhysics item = itemsInDrawer[i];
            if (item == null) {
                itemsInDrawer.RemoveAt(i);
                continue;
            }
            item.gameObject.transform.SetParent(null);
            item.MoveRigidbody.isKinematic = false;
        }
    }

    void OnDrawerStartedClosing() {
        if (!canHoldMovableItems) {
            return;
        }
        // Items are parented and frozen before the slide, so they move with the drawer instead of
        // being left behind.
        for (int i = itemsInDrawer.Count - 1; i >= 0; i--) {
            MovablePhysics item = itemsInDrawer[i];
            if (item == null) {
                itemsInDrawer.RemoveAt(i);
                continue;
            }
            item.gameObject.transform.SetParent(transform);
            item.MoveRigidbody.isKinematic = true;
        }
    }
}

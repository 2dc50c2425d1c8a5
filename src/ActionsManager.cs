/*
 * Runs every pick-up, drop, scripted move and throw of movable kitchen objects, and the collision
 * preview shown while one is held or hovered. Pick and Drop check locks and the target, then call
 * Move. MoveInternal builds a three-node path (start, raised middle, end) and tweens the rigidbody
 * to the middle node, then MoveMiddle tweens it to the end, and OnMoveEnd registers it at the
 * target and runs the callbacks. The list of moves in flight, the lock flags and
 * multiPickCoroutine are shared across these paths and gate each other. Update rebuilds the shared
 * prediction path each frame and hands its end node to the held or hovered object's collision
 * controller.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Spawnpoints;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

/// <summary>
/// Singleton that holds the move state; every move it starts runs as a coroutine and DOTween tweens
/// on this component.
/// </summary>
public class ActionsManager : Singleton<ActionsManager>
{
    /// <summary>
    /// Speed used when Move gets a speedMod of zero or less; it is multiplied by the path length to
    /// give the tween duration, which is capped at 0.7 seconds.
    /// </summary>
    public float defaultSpeedMod;
    /// <summary>
    /// Seconds between path rebuilds while a picked object follows the hand in the MoveMiddle
    /// coroutine.
    /// </summary>
    public float PeriodTimeToUpdatePath;

    /// <summary>
    /// Holds the one running RestoreClickCorutine; RestoreClickAfterPick stops the old one before
    /// starting another, so only one ever waits.
    /// </summary>
    private Coroutine restorePickCorutine;

    public Action OnThrowAction { get; set; }

    /// <summary>
    /// Ease for the first half of a move (start node to raised middle node); moveEaseOut covers the
    /// second half.
    /// </summary>
    public Ease moveEaseIn;
    public Ease moveEaseOut;
    /// <summary>
    /// Layers searched in a sphere of radius WakeUpRange around a starting move, so resting
    /// neighbours get woken.
    /// </summary>
    public LayerMask wakeUpBeforeMoveLayer;
    public LayerMask groupPickUpLayer;
    public LayerMask ingredientAreaLayer;
    public float WakeUpRange = 1.0f;

    /// <summary>
    /// Raised only after a pick tween has finished, with the picked object.
    /// </summary>
    public static event Action<IMovable> OnPickUp;
    /// <summary>
    /// Raised by Drop as soon as the drop move has been started, not when it lands, and by both
    /// Throw overloads.
    /// </summary>
    public static event Action OnDrop;

    public string pickUpSound;

    /// <summary>
    /// PickIsLocked is set during a blocking pick and cleared when the pick tween ends or fails;
    /// StandardActionsAreLocked blocks Pick, Drop and both Throw overloads.
    /// </summary>
    public bool PickIsLocked;
    public bool DropIsLocked;
    public bool StandardActionsAreLocked;

    /// <summary>
    /// Non-null while a multi-pick is running or waiting for its moves to settle; while set, Drop
    /// and Throw do nothing.
    /// </summary>
    private Coroutine multiPickCoroutine;

    /// <summary>
    /// Objects with a move in flight: added at the start of MoveInternal, removed on veto or in
    /// OnMoveEnd.
    /// </summary>
    private List<IMovable> currentMovable = new List<IMovable>();

    /// <summary>
    /// Set from the object's PivotInHand when a move reaches its middle node.
    /// </summary>
    private Vector3 lastPivotInHand = Vector3.zero;

    /// <summary>
    /// True while any move is in flight.
    /// </summary>
    public bool SomethingIsMoving
    {
        get
        {
            // Entries that compare equal to null (for a Unity object, once it is destroyed) are
            // pruned first, so an object destroyed mid-move does not keep this true.
            currentMovable.RemoveAll(i => i.Equals(null));
            return currentMovable.Count > 0;
        }
    }

    public bool IsCurrentMovable(IMovable movable)
    {
        return currentMovable.Contains(movable);
    }

    /// <summary>
    /// Destroys a movable after undoing its bookkeeping: its backup state is collapsed and it
    /// leaves its owner spawn point before anything is destroyed.
    /// </summary>
    public void Remove(IMovable movable)
    {
        MovableBackup.CollapseMovable(movable);

        if (movable.OwnerSpawnPoint != null)
        {
            movable.OwnerSpawnPoint.UnregisterMovable(movable);
        }

        // A SpawningContainer's parts are destroyed one by one, skipping any that are already
        // gone, before the container itself.
        var container = movable as SpawningContainer;
        if (container != null)
        {
            for (int i = 0; i < container.Parts.Count; i++)
            {
                var partObject = container.Parts[i].gameObject;
                if (!partObject.IsNull())
                {
                    UnityEngine.Object.Destroy(partObject);
                }
            }
        }

        UnityEngine.Object.Destroy(movable.gameObject);
    }

    /// <summary>
    /// Starts a multi-pick coroutine and keeps its handle, so Drop and Throw stay blocked until it
    /// clears.
    /// </summary>
    public void Pick(List<IMovable> movables, OnMoveEndCallback onPickEnd= null)
    {
        multiPickCoroutine = StartCoroutine(MultiPick(movables));
    }

    public void ClearCurrentMovables()
    {
        currentMovable.Clear();
    }

    /// <summary>
    /// When the hand target is a SpawnpointWithMovablesList the whole list is handed to it in one
    /// call and nothing moves from here. Otherwise each distinct movable is picked 0.1 seconds
    /// after the last, without pick locking or collision prediction.
    /// </summary>
    IEnumerator MultiPick(List<IMovable> movables)
    {
        {
            SpawnPoint where = GetHandSpawnpoint();
            SpawnpointWithMovablesList listSpawnPoint = where as SpawnpointWithMovablesList;
            if (listSpawnPoint != null)
            {
                listSpawnPoint.HandleMovables(movables);
                yield break;
            }
        }

        bool pickResult = true;

        foreach (var movable in movables.Distinct())
        {
            // The &= operator does not short-circuit, so later movables are still tried after one
            // fails. A single failure is enough to clear the handle at the end.
            pickResult &= Pick(movable, null, null, false, false);
            yield return new WaitForSeconds(0.1f);
        }

        // If every pick succeeded the handle stays set; RestoreClickCorutine clears it once all
        // moves have settled.
        if (!pickResult)
        {
            multiPickCoroutine = null;
        }
    }

    /// <summary>
    /// Restarts the click-restore wait so overlapping picks share one waiter that fires after the
    /// last move ends.
    /// </summary>
    void RestoreClickAfterPick()
    {
        if (restorePickCorutine != null)
        {
            StopCoroutine(restorePickCorutine);
            restorePickCorutine = null;
        }

        restorePickCorutine = StartCoroutine(RestoreClickCorutine());
    }

    /// <summary>
    /// Waits frame by frame until no move is in flight, then turns clicks back on and ends the
    /// multi-pick guard.
    /// </summary>
    IEnumerator RestoreClickCorutine()
    {
        while (SomethingIsMoving)
        {
            yield return null;
        }

        Game.KitchenServices.KitchenInput.EnableClick();
        multiPickCoroutine = null;
    }

    /// <summary>
    /// Chooses where a pick goes, first match wins: the active container's last main spawn point;
    /// the main spawn point of an active Fork or SpatulaController tool that has at least one spawn
    /// point; otherwise the player's main spawn point.
    /// </summary>
    SpawnPoint GetHandSpawnpoint()
    {
        if (Player.Me.ActiveContainer != null)
        {
            return Player.Me.ActiveContainer.LastMainSpawnPoint;
        }

        if (Player.Me.ActiveMovable != null)
        {
            if (Player.Me.ActiveMovable is Fork || Player.Me.ActiveMovable is SpatulaController)
            {
                if ((Player.Me.ActiveMovable as MovableTool).spawnPoints.Count > 0)
                {
                    return (Player.Me.ActiveMovable as MovableTool).MainSpawnPoint;
                }
            }

        }

        return Player.Me.MainSpawnPoint;
    }

    /// <summary>
    /// Returns false, with nothing moved, when picking is locked, movable is null, a hot
    /// ProductPart would go into the hand while a HeatProofGloves perk exists but is still locked,
    /// or CheckMove rejects the target. The hot-product notification is sent before the glove
    /// check, so it fires even when the pick is refused.
    /// </summary>
    public bool Pick(IMovable movable, OnMoveEndCallback onPickEnd = null, SpawnPoint customWhere = null, bool blockPick = true, bool predictCollision = false)
    {
        if (PickIsLocked || StandardActionsAreLocked)
            return false;

        if (movable == null)
        {
            return false;
        }

        // An explicit customWhere wins over the hand target from GetHandSpawnpoint.
        var where = (customWhere != null) ? customWhere : GetHandSpawnpoint();

        if (where is PlayerHandSpawnPoint && movable is ProductPart && ((ProductPart)movable).TemperatureRange == TemperatureRange.Hot)
        {
            Game.Services.GetService<Baking.BakingService>()?.OthersEvents?.NotifyHotProductPicked();
            if (SkillSystem.TryGetPerkStatic<HeatProofGloves>(out HeatProofGloves gloves))
            {
                if (!gloves.IsUnlock)
                    return false;
            }
        }

        if (!CheckMove(movable, where))
        {
            return false;
        }

        // The lock is taken only after every check has passed, so a refused pick never leaves it
        // set.
        if (blockPick)
            PickIsLocked = true;

        where = movable.OnPick(where);

        // The movable's OnPick may have replaced the target. For a hand target with prediction on,
        // PredictCollision runs its callback in the same call, and the move starts only when no
        // collision is reported. If the callback never runs, nothing moves but true is still
        // returned.
        if (where is PlayerHandSpawnPoint && predictCollision)
        {
            PredictCollision(movable, where, value => {
                if (!value)
                {
                    Pick(movable, where, onPickEnd);
                }
            });
            // The lock can be dropped here because any move the prediction started has already
            // begun; the move's own callbacks clear it again when they end.
            PickIsLocked = false;
        }
        else
        {
            Pick(movable, where, onPickEnd);
        }
        return true;
    }

    /// <summary>
    /// Carries out an already checked pick: clicks are disabled, the object is detached from its
    /// physics host, and the pick sound plays at the object before Move starts.
    /// </summary>
    void Pick(IMovable movable, SpawnPoint where, OnMoveEndCallback onPickEnd = null)
    {
        Game.KitchenServices.KitchenInput.DisableClick();

        movable.PhysicsController.Detach();

        if (!string.IsNullOrEmpty(pickUpSound))
        {
            MasterAudio.PlaySound3DAtTransform(pickUpSound, movable.gameObject.transform);
        }

        Move(movable, where, delegate
        {
            // A picked WorkStand's spawn points are made unclickable while it is held; Drop
            // restores them when it is set down.
            if (movable is WorkStand)
            {
                var spawnPoints = (movable as WorkStand).GetSpawnPoints();
                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    if (spawnPoints[i] != null)
                        spawnPoints[i].ClickAllowed = false;
                }
            }

            RestoreClickAfterPick();          
            PickIsLocked = false;

            if (onPickEnd != null)
                onPickEnd();

            OnPickUp?.Invoke(movable);

            Hintorial.Me.Raise(HintorialType.FirstPick, new HintorialArgs("hintorial_firstPick", "hintorial_firstPick_desc", null));
            if (movable is MovableTool)
            {
                Hintorial.Me.Raise(HintorialType.FirstPickTool, new HintorialArgs("hintorial_pickTool", "hintorial_pickTool_desc", null));
            }
        }, delegate {

            // On a failed move, the running multi-pick is stopped so it does not keep picking the
            // rest of its list.
            if (multiPickCoroutine != null)
            {
                StopCoroutine(multiPickCoroutine);
                multiPickCoroutine = null;
            }

            RestoreClickAfterPick();
            PickIsLocked = false;
        });
    }

    /// <summary>
    /// Drops the given object, or the one in the player's main spawn point, onto where.
    /// DropIsLocked takes blockDrop before the guards, so an early return leaves it at that value.
    /// </summary>
    public void Drop(SpawnPoint where, OnMoveEndCallback onDropEnd = null, bool blockDrop = false, IMovable what = null)
    {
        DropIsLocked = blockDrop;

        // Nothing happens while a multi-pick is pending or standard actions are locked.
        if (multiPickCoroutine != null || StandardActionsAreLocked)
            return;

        IMovable toDrop = what ?? Player.Me.MainSpawnPoint.spawn;

        if (!CheckMove(toDrop, where))
        {
            return;
        }

        Game.KitchenServices.KitchenInput.DisableClick();

        where = toDrop.OnDrop(where);

        // Dropping the mop grabber hand deactivates the mop and makes its stick follow the grabber
        // again.
        MopGrabberHand mopHand = toDrop as MopGrabberHand;
        if (mopHand != null)
        {
            Mop.IsActive = false;
            mopHand.mopStick.FollowingGrabber = true;
        }

        Move(toDrop, where, delegate
        {
            if (toDrop is WorkStand)
            {
                var spawnPoints = (toDrop as WorkStand).GetSpawnPoints();
                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    if (spawnPoints[i] != null)
                        spawnPoints[i].RestoreClickAllowed();
                    // Reset inside the loop too; it is reset again after the loop for drops that
                    // are not WorkStands.
                    DropIsLocked = false;
                }

            }

            // Clicks are restored on both success and failure, and onDropEnd runs in both cases.
            Game.KitchenServices.KitchenInput.RestoreClick();
            DropIsLocked = false;

            if (onDropEnd != null)
                onDropEnd();

        }, delegate {
            Game.KitchenServices.KitchenInput.RestoreClick();
            DropIsLocked = false;

            if (onDropEnd != null)
                onDropEnd();

        });

        OnDrop?.Invoke();
    }

    /// <summary>
    /// Starts a move and yields until the object is no longer flagged as moving. If the move is
    /// rejected because the object is already moving, this waits for that earlier move instead.
    /// </summary>
    public IEnumerator MoveAndWaitForEnd(IMovable what, SpawnPoint where, OnMoveEndCallback moveSuccessful, OnMoveEndCallback moveUnsuccessful, float speedMod = -1f)
    {
        Move(what, where, moveSuccessful, moveUnsuccessful, speedMod);
        yield return StartCoroutine(WaitForMoveEnd(what));
    }

    /// <summary>
    /// A speedMod of zero or less, such as the default -1, falls back to defaultSpeedMod. A
    /// rejected move runs moveUnsuccessful at once, in the same call.
    /// </summary>
    public void Move(IMovable what, SpawnPoint where, OnMoveEndCallback moveSuccessful = null, OnMoveEndCallback moveUnsuccessful = null, float speedMod = -1f)
    {
        if (CheckMove(what, where))
            StartCoroutine(MoveInternal(what, where, moveSuccessful, moveUnsuccessful, speedMod > 0 ? speedMod : defaultSpeedMod));
        else if (moveUnsuccessful != null)
            moveUnsuccessful();
    }

    /// <summary>
    /// Convenience overload that discards the reason code.
    /// </summary>
    public bool CheckMove(IMovable what, SpawnPoint where)
    {
        MoveCode code;
        return CheckMove(what, where, out code);
    }

    /// <summary>
    /// Cubic ease-in-out from startValue to endValue over duration. For 0 to 10 over 2 seconds:
    /// t=0.5 gives 0.625, t=1 gives 5 and t=1.5 gives 9.375, so the curve is symmetric about the
    /// halfway point.
    /// </summary>
    public float EaseInOutCubic(float t, float startValue, float endValue, float duration)
    {
        float change = endValue - startValue;
        t = t / (duration / 2);
        if (t < 1) return change / 2 * t * t * t + startValue;
        t = t - 2;
        return change / 2 * (t * t * t + 2) + startValue;
    }

    /// <summary>
    /// An object already moving is rejected with IsMovingAlready before the destination is asked.
    /// When CheckDestination accepts, whatever code it wrote is replaced by Ok.
    /// </summary>
    public bool CheckMove(IMovable what, SpawnPoint where, out MoveCode lastMoveCode)
    {
        if (what.IsMoving)
        {
            lastMoveCode = MoveCode.IsMovingAlready;
            return false;
        }

        if (!SpawnPoint.CheckDestination(what, where, out lastMoveCode))
        {
            return false;
        }

        lastMoveCode = MoveCode.Ok;
        return true;
    }

    /// <summary>
    /// Collision prediction controller currently in use. It is switched off with SetActive(false)
    /// and cleared when it stops being relevant.
    /// </summary>
    public CollisionPredictionController CPController { get; private set; }
    public GameObject PredictionPath { get { return _predictionPath; } }
    /// <summary>
    /// Prediction path reused across frames. Children 0, 1 and 2 are the start, middle and end
    /// nodes, and the end node is what collisions are checked at.
    /// </summary>
    private GameObject _predictionPath;

    /// <summary>
    /// Last non-null hovered clickable; hovering nothing does not clear it.
    /// </summary>
    private Clickable _lastHovered;

    /// <summary>
    /// The local currentMovable is the player's active object, not the field of in-flight moves.
    /// While something is held, its controller is adopted and, when a spawn point is hovered, the
    /// path to it is rebuilt and checked. With nothing held, a hovered movable gets a path to the
    /// player's main spawn point, showing where a pick would take it.
    /// </summary>
    private void Update()
    {
        var currentMovable  = Player.Me != null ? Player.Me.ActiveMovable : null;
        var currentHovered = Game.KitchenServices?.KitchenInput?.CurrentHovered;

        if (currentMovable != null)
        {
            var pContr = currentMovable.PhysicsController.CPController;
            var tableSP = currentHovered as TableSpawnPoint;
            var spSP = currentHovered as SpawnPoint;

            CPController = pContr;

            if (tableSP != null || spSP != null)
            {
                // The ?: here uses Unity's object-to-bool test, preferring the table spawn point
                // when both casts succeed.
                GetPredictionPath(currentMovable, tableSP ? tableSP : spSP);
            }

            if (_predictionPath != null)
            {
                if (pContr != null)
                pContr.CheckCollisions(currentMovable, _predictionPath.transform.GetChild(2));
            }

        }
        else if (currentHovered != null)
        {
            if (currentHovered is IMovable)
            {
                // Switches off the previous controller only when the hover target has changed, so
                // the same hovered object keeps its controller between frames.
                if (CPController != null && (currentHovered != _lastHovered))
                {
                    CPController.SetActive(false);
                    CPController = null;
                }

                var movable = currentHovered as IMovable;
                var contr_ = movable.PhysicsController.CPController;
                CPController = contr_;
                GetPredictionPath(movable, Player.Me.MainSpawnPoint);

                if (_predictionPath)
                {
                    if (contr_)
                        contr_.CheckCollisions(movable, _predictionPath.transform.GetChild(2));
                }
            }
            else
            {
                if (CPController != null)
                {
                    CPController.SetActive(false);
                    CPController = null;
                }
            }            
        }

        // With nothing held and nothing hovered, any leftover controller is switched off.
        if (CPController != null && currentMovable == null && currentHovered == null)
        {
            CPController.SetActive(false);
            CPController = null;
        }

        if (currentHovered != null && currentHovered != _lastHovered)
        {
            _lastHovered = currentHovered;
        }
    }

    /// <summary>
    /// Computes the same start and end poses as MoveInternal into _predictionPath, reusing its
    /// nodes, without moving anything. Unlike MoveInternal, it does not exclude grid spawn points
    /// from the pick test, ignores ProvideMoveEndSetup and RotateInHand, and adds PivotOffset into
    /// the end offset when picking. Objects without a move rigidbody are skipped.
    /// </summary>
    public void GetPredictionPath(IMovable what, SpawnPoint where)
    {
        if (what.PhysicsController.MoveRigidbody == null)
            return;

        // ==================================================
        // inits
        // ==================================================

        var movableOffset = what.MoveOffset(where);

        // A ProductPart going from a container to the trash starts from a point raised by
        // DropToTrashOffset, so its path begins above the container.
        var dropToTrash = false;
        if (what is ProductPart && what.Owner is Container && where is TrashSpawnPoint)
        {
            dropToTrash = true;
        }

        // A move counts as a pick when the target is the hand, or a spawn point on a container
        // whose own owner spawn point is the hand.
        var pick = where is PlayerHandSpawnPoint;
        if (!pick)
        {
            if (where.Owner != null && where.Owner is Container)
            {
                Container c = (Container)where.Owner;
                if (c.OwnerSpawnPoint != null)
                {
                    pick = c.OwnerSpawnPoint is PlayerHandSpawnPoint;
                }
            }
        }

        // Hand targets add no spawn-point offset.
        Vector3 spawnPointOffset = where is PlayerHandSpawnPoint ? Vector3.zero : where.MoveOffset(what);

        // When picking, the start node already carries the object's end rotation; otherwise it
        // uses the player's look rotation.
        var startRot = pick ? what.GetMoveEndRotation(where) : Player.Me.LookRotation;

        var endRot = Quaternion.identity;
        if (pick)
        {
            if (what is SliceContainer)
            {
                endRot = what.GetMoveEndRotation(where);
            }
            else
            {
                endRot = Player.Me.LookRotation;
            }
        }
        else
        {
            endRot = what.GetMoveEndRotation(where);
        }

        var pivotOffset = movableOffset + spawnPointOffset + (pick ? what.PivotOffset : Vector3.zero);
        _predictionPath = CreateMovePath(
            what.gameObject.transform, what.PhysicsController.MoveRigidbody.position, startRot, dropToTrash ? DropToTrashOffset(what as ProductPart) : Vector3.zero,
            where.WhereTo, where.WhereTo.position, endRot, pivotOffset, false, _predictionPath);
    }

    /// <summary>
    /// Reports, through callback in the same call, whether the held object would collide at the end
    /// node of the last built prediction path. That path comes from Update or GetPredictionPath,
    /// not from where. A null object reports false; a missing controller or path means callback is
    /// not called at all.
    /// </summary>
    public void PredictCollision(IMovable what, SpawnPoint where, Action<bool> callback)
    {
        if (callback == null)
            return;

        if (what == null)
        {
            callback(false);
            return;
        }

        // The else branch runs only when where is null.
        if (where is TableSpawnPoint || where is PlayerHandSpawnPoint || where != null)
        {
            CPController = what.PhysicsController?.CPController;
            if (what != null && CPController != null && _predictionPath != null)
            {
                if (_predictionPath.transform.childCount > 2)
                {
                    CPController.CheckCollisions(what, _predictionPath.transform.GetChild(2).transform);

                    callback(CPController.IsCollision);
                }
            }
        }
        else
        {
            if (CPController != null)
            {
                CPController.SetActive(false);
                CPController = null;
            }
            callback(false);
        }
    }

    /// <summary>
    /// Runs while any move is in flight. Its only effect is for a null target, where it clears
    /// every in-flight entry and resets the object's moving flag each frame.
    /// </summary>
    private IEnumerator CheckCurrentMovables(IMovable what, SpawnPoint where)
    {
        while (currentMovable.Any())
        {
            if (where == null)
            {
                currentMovable.Clear();
                if (what != null)
                    what.IsMoving = false;
            }
            yield return null;
        }
        yield return null;
    }

    private Coroutine _checkCurrentMovables;

    private Vector3 LastPivot = Vector3.zero;


    /// <summary>
    /// Its only yield is yield break, so the whole body runs inside the StartCoroutine call, in the
    /// same frame; the rest of the move lives in tween callbacks. Registers the move, builds the
    /// start-middle-end path, gives the object's hooks a chance to veto, prepares layers and
    /// physics, then tweens to the middle node.
    /// </summary>
    private IEnumerator MoveInternal(IMovable what, SpawnPoint where, OnMoveEndCallback moveSuccessful, OnMoveEndCallback moveUnSuccessful, float speedMod)
    {
        currentMovable.Add(what);

        // Only one watcher runs at a time; each new move replaces it with one bound to this move's
        // target.
        if (_checkCurrentMovables != null)
        {
            StopCoroutine(_checkCurrentMovables);
        }

        _checkCurrentMovables = StartCoroutine(CheckCurrentMovables(what, where));

        var movableOffset = what.MoveOffset(where);

        var dropToTrash = false;
        if (what is ProductPart && what.Owner is Container && where is TrashSpawnPoint)
        {
            dropToTrash = true;
        }

        var pick = where is PlayerHandSpawnPoint;

        if (!pick)
        {
            if (where.Owner != null && where.Owner is Container)
            {
                Container c = (Container)where.Owner;
                if (c.OwnerSpawnPoint != null)
                {
                    // Unlike the prediction path, a grid spawn point on a container in hand is not
                    // treated as a pick.
                    pick = (c.OwnerSpawnPoint is PlayerHandSpawnPoint && !(where is GridPositionsSpawnPoint));
                }
            }
        }

        var spawnPointOffset = where is PlayerHandSpawnPoint ? Vector3.zero : where.MoveOffset(what);

        var startRot = pick ? what.GetMoveEndRotation(where) : Player.Me.LookRotation;

        var endRot = Quaternion.identity;
        if (pick)
        {
            // End rotation when picking, first match wins: the spawn point's own end setup; a
            // SliceContainer's own rotation; otherwise the look rotation turned by the object's
            // RotateInHand Euler angles.
            if (where.ProvideMoveEndSetup)
                endRot = where.GetMoveEndRotation(what);
            else if (what is SliceContainer)
                endRot = what.GetMoveEndRotation(where);
            else
                endRot = Player.Me.LookRotation * Quaternion.Euler(what.RotateInHand);
        }
        else
        {
            endRot = what.GetMoveEndRotation(where);
        }

        // PivotOffset is not included here; GenerateMovePathFromData adds it for picks when the
        // hand-follow loop rebuilds the path.
        var pivotOffset = movableOffset + spawnPointOffset;

        var path = CreateMovePath(
            what.gameObject.transform, what.PhysicsController.MoveRigidbody.position, startRot, dropToTrash ? DropToTrashOffset(what as ProductPart) : Vector3.zero,
            where.WhereTo, where.WhereTo.position, endRot, pivotOffset);

        // The object is unregistered before the start hooks run. If a hook vetoes the move, it
        // stays unregistered.
        UnpinMovingObjectFromCurrentSpawnPoint(what);
        MovingObjectStartEventsTrigger(what, where);
        if (TargetSpawnPointUnsuccessfulEventTrigger(what, where))
        {
            // The veto hook has already reset IsMoving, so the object is only taken off the
            // in-flight list before the failure callback.
            currentMovable.Remove(what);
            moveUnSuccessful?.Invoke();
            yield break;
        }

        SetMovingObjectLayer(what);
        SetMovingObjectLiquidValueCase(what);
        SetMovingObjectPlayerHandSpawnPointCase(what, pick);
        WakeUpAllMovingObjectColliders(what);

        Rigidbody moveRigidbody = what.PhysicsController.MoveRigidbody;
        FixedJoint fJoint = null;
        GameObject fJointGO = null;

        // Duration is the straight start-to-end distance times speedMod, capped at 0.7 seconds.
        // For example, 2 m at 0.5 gives 1.0, capped to 0.7: the rotation takes 0.7 seconds and the
        // move to the middle node takes 0.35.
        var duration = Vector3.Distance(path.transform.GetChild(0).position, path.transform.GetChild(2).position) * speedMod;
        duration = Mathf.Clamp(duration, 0, 0.7f);

        moveRigidbody.DORotate(path.transform.GetChild(2).rotation.eulerAngles, duration).SetEase(Ease.InOutQuart).SetUpdate(Singleton<ContextStrategyController>.Me.UseUnscaledTime);

        moveRigidbody.DOMove(path.transform.GetChild(1).position, duration / 2f).SetUpdate(Singleton<ContextStrategyController>.Me.UseUnscaledTime).SetEase(moveEaseIn)
            .OnComplete(() =>
            {
                what.OnMoveMiddle();

                MoveMiddleData data = new MoveMiddleData(moveRigidbody, where, what, startRot, endRot, movableOffset, spawnPointOffset, pick, duration, fJoint, fJointGO, moveSuccessful, path);

                lastPivotInHand = what.PivotInHand;

                var isRecipe = what.PhysicsController.GetComponent<JointCorrections>() != null;

                // A hand target, unless the object has JointCorrections, gets the coroutine that
                // keeps rebuilding the path so the object follows a moving hand. Any other target
                // gets one tween to the end node.
                if (where is PlayerHandSpawnPoint && !isRecipe)
                    StartCoroutine(MoveMiddle(data));
                else
                    MoveMiddle(data, null);
            });
    }

    private void UnpinMovingObjectFromCurrentSpawnPoint(IMovable movingObject)
    {
        if (movingObject.OwnerSpawnPoint != null)
        {
            movingObject.OwnerSpawnPoint.UnregisterMovable(movingObject);
        }
    }

    /// <summary>
    /// IsMoving is set before the start hooks, so anything they check already sees the object as
    /// moving.
    /// </summary>
    private void MovingObjectStartEventsTrigger(IMovable movingObject, SpawnPoint targetSpawnPoint)
    {
        movingObject.IsMoving = true;
        MovableBackup.CollapseMovable(movingObject);
        movingObject.OnMoveStart(targetSpawnPoint);
        movingObject.PhysicsController.OnMoveStart();
    }

    /// <summary>
    /// Returns true when a start hook vetoes the move. Container-owned targets ask
    /// OnMoveToContainerStart, all others OnMoveToSpawnPointStart, and a veto clears IsMoving.
    /// </summary>
    private bool TargetSpawnPointUnsuccessfulEventTrigger(IMovable movingObject, SpawnPoint targetSpawnPoint)
    {
        if (targetSpawnPoint.Owner is Container)
        {
            if (movingObject.OnMoveToContainerStart((Container)targetSpawnPoint.Owner))
            {
                movingObject.IsMoving = false;
                return true;
            }
        }
        else
        {
            if (movingObject.OnMoveToSpawnPointStart(targetSpawnPoint))
            {
                movingObject.IsMoving = false;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Puts the object on the InMove layer through MovableBackup, which also receives the Stains,
    /// ShadowMovable, Water, WaterSurface and IngredientAreaTrigger layer indices. RevertLayer
    /// undoes it when the move completes or on a throw.
    /// </summary>
    private void SetMovingObjectLayer(IMovable movingObject)
    {
        MovableBackup.SetLayer(movingObject, LayerMask.NameToLayer("InMove"),
                               LayerMask.NameToLayer("Stains"),
                               LayerMask.NameToLayer("ShadowMovable"),
                               LayerMask.NameToLayer("Water"),
                               LayerMask.NameToLayer("WaterSurface"),
                               LayerMask.NameToLayer("IngredientAreaTrigger"));
    }

    /// <summary>
    /// Lid physics get SetLid(true, 0) for the move; MoveMiddle's completion calls SetLid(false,
    /// 0.1f).
    /// </summary>
    private void SetMovingObjectLiquidValueCase(IMovable probableMovable)
    {
        if (probableMovable != null && (probableMovable.PhysicsController is MovableLidPhysics))
        {
            (probableMovable.PhysicsController as MovableLidPhysics).SetLid(true, 0);
        }
    }

    /// <summary>
    /// Pauses ac when the moving object is itself a PlayerHandSpawnPoint. MoveMiddle's completion
    /// resumes ac on a hand target.
    /// </summary>
    private void SetMovingObjectPlayerHandSpawnPointCase(IMovable movingObject, bool pick)
    {
        if (movingObject is PlayerHandSpawnPoint && ((PlayerHandSpawnPoint)movingObject).ac != null)
        {
            ((PlayerHandSpawnPoint)movingObject).ac.Pause();
        }
    }

    /// <summary>
    /// Wakes every other rigidbody within WakeUpRange on the wake-up layers and gives it a tiny
    /// velocity change (1e-6 per axis), so objects resting on or against the moving one react to it
    /// leaving.
    /// </summary>
    private void WakeUpAllMovingObjectColliders(IMovable movingObject) {

        var collidersWithin = Physics.OverlapSphere(movingObject.PhysicsController.MoveRigidbody.position, WakeUpRange, wakeUpBeforeMoveLayer);
        foreach (var collider in collidersWithin)
        {
            if (collider.attachedRigidbody != null && !collider.attachedRigidbody.Equals(movingObject.PhysicsController.MoveRigidbody))
            {
                collider.attachedRigidbody.WakeUp();
                collider.attachedRigidbody.AddForce(Vector3.one * 0.000001f, ForceMode.VelocityChange);
            }
        }
    }

    /// <summary>
    /// Height of the trash-drop start point: 0.4 plus the container's local bounds height plus the
    /// part renderer's bounds height. For a 0.3 container and a 0.1 part that is 0.8 upward, later
    /// rotated by the object's transform in CreateMovePath.
    /// </summary>
    private Vector3 DropToTrashOffset(ProductPart part)
    {
        const float TrashDropOffset = 0.4f;
        float dropHigh = TrashDropOffset;
        var container = part.Owner as Container;
        if (container != null)
            dropHigh += container.LocalSpaceBounds.size.y;
        dropHigh += part.myRenderer.bounds.size.y;

        return new Vector3(0, dropHigh, 0);
    }

    /// <summary>
    /// Second half of a hand move. The initial path is destroyed, and then every
    /// PeriodTimeToUpdatePath seconds (real time when unscaled time is on) the tween is killed and
    /// a new path is built from the object's current position to the spawn point's current
    /// position. The loop ends when a tween completes, or after one last tween once the object is
    /// within 0.25 of the target.
    /// </summary>
    private IEnumerator MoveMiddle(MoveMiddleData data)
    {
        Tweener currentTweener = null;
        IMovable what = data.What;
        SpawnPoint where = data.Where;
        bool isEnd = false;

        Destroy(data.FixedJoint);
        Destroy(data.FixedJointGameObject);
        Destroy(data.Path);

        while (!isEnd)
        {
            // A completed tween only adds one frame of delay here; the exit comes from isEnd after
            // the wait.
            if (ShouldEndMoveMiddle(currentTweener))
            {
                yield return 0;
            }

            if (Singleton<ContextStrategyController>.Me.UseUnscaledTime)
                yield return new WaitForSecondsRealtime(PeriodTimeToUpdatePath);
            else
                yield return new WaitForSeconds(PeriodTimeToUpdatePath);

            if (isEnd)
                yield break;

            // The kill comes before the path rebuild because the tween's OnKill destroys
            // data.Path; in this order it destroys the old path, not the new one.
            currentTweener.Kill();
            // Each rebuild shortens the next tween by 0.025 seconds. From a 0.7 duration the first
            // tween gets 0.35 seconds, and after four rebuilds 0.25.
            data.MoveAcceleration += 0.025f;
            GenerateMovePathFromData(data);

            if (!isEnd)
            {
                if (ShouldClampMove(what,where)) {
                    isEnd = true;
                }

                currentTweener = MoveMiddle(data, () =>
                {
                    isEnd = true;
                });
            }
        }
    }

    /// <summary>
    /// Measured to the spawn point's own transform.
    /// </summary>
    private bool ShouldClampMove(IMovable what, SpawnPoint where) {

        return Vector3.Distance(what.gameObject.transform.position, where.transform.position) <= 0.25f;
    }

    private bool ShouldEndMoveMiddle(Tweener currentTweener)
    {
        return (currentTweener != null && currentTweener.IsComplete());
    }

    /// <summary>
    /// Rebuilds data.Path from the rigidbody's current position, with no start offset, to the spawn
    /// point's own transform (MoveInternal used WhereTo). PivotOffset is added for picks.
    /// </summary>
    private void GenerateMovePathFromData(MoveMiddleData data)
    {
        var start = data.What.gameObject.transform;
        var startPos = data.What.PhysicsController.MoveRigidbody.position;
        var startRot = data.StartRotation;
        var startOffset = Vector3.zero;
        var end = data.Where.transform;
        var endPos = data.Where.transform.position;
        var endRot = data.EndRotation;
        var endOffset = data.MovableOffset + data.SpawnPointOffset + (data.IsPick ? data.What.PivotOffset : Vector3.zero);
        data.Path = CreateMovePath(start, startPos, startRot, startOffset, end, endPos, endRot, endOffset);
    }

    /// <summary>
    /// Tweens to the path's end node over half the duration minus the accumulated acceleration. On
    /// completion the lid is reopened, the hand's ac resumed and the layer reverted while the
    /// object still exists; OnMoveEnd then finalises the move before the path is destroyed and
    /// callback runs.
    /// </summary>
    private Tweener MoveMiddle(MoveMiddleData data, Action callback = null)
    {
        var endPos = data.Path.transform.GetChild(2).position;
        IMovable what = data.What;
        SpawnPoint where = data.Where;

        var tweener = data.Rigidbody.DOMove(endPos, ((data.Duration / 2f) - data.MoveAcceleration))
            .SetEase(moveEaseOut).SetUpdate(Singleton<ContextStrategyController>.Me.UseUnscaledTime);

        tweener.OnKill(() =>
        {
            Destroy(data.FixedJoint);
            Destroy(data.FixedJointGameObject);
            Destroy(data.Path);
        }).OnComplete(() =>
        {
            if (what != null && what.gameObject != null)
            {
                if (what.PhysicsController is MovableLidPhysics)
                {
                    (what.PhysicsController as MovableLidPhysics).SetLid(false, 0.1f);
                }
            }

            if (where is PlayerHandSpawnPoint)
            {
                PlayerHandSpawnPoint handWhere = where as PlayerHandSpawnPoint;
                if (handWhere != null && handWhere.ac != null)
                {
                    handWhere.ac.Resume();
                }
            }
            Destroy(data.FixedJoint);
            Destroy(data.FixedJointGameObject);

            // The bool cast is Unity's existence test, so a destroyed object skips the layer
            // revert.
            if ((bool)what.gameObject)
            {
                MovableBackup.RevertLayer(what);
            }

            OnMoveEnd(what, where, data.SpawnPointOffset, data.Callback);

            Destroy(data.Path);
            if (callback != null)
            {
                callback();
            }

        });

        return tweener;
    }

    /// <summary>
    /// For a living object: its hooks are told the move ended with the spawn-point offset, the
    /// owner's rigidbody has its centre of mass and inertia recomputed (with any custom centre of
    /// mass put back), the end hooks run, and it is registered at the spawn point. Whether or not
    /// the object survived, it leaves the in-flight list, the callback runs and hover is refreshed.
    /// </summary>
    private void OnMoveEnd(IMovable what, SpawnPoint where, Vector3 familyOffset, OnMoveEndCallback callback)
    {
        if ((bool)what.gameObject)
        {
            var offset = familyOffset;
            what.OnMoveEnd(where, offset);
            what.PhysicsController.OnMoveEnd();

            if (where.Owner != null)
            {
                var ownerGetMovablePhysics = where.Owner.GetComponent<MovablePhysics>();

                if (ownerGetMovablePhysics != null && ownerGetMovablePhysics.MoveRigidbody != null)
                {
                    ownerGetMovablePhysics.MoveRigidbody.ResetCenterOfMass();
                    if (ownerGetMovablePhysics.SetCustomCenterOfMass)
                    {
                        ownerGetMovablePhysics.MoveRigidbody.centerOfMass = ownerGetMovablePhysics.CustomCenterOfMass;
                    }
                    ownerGetMovablePhysics.MoveRigidbody.ResetInertiaTensor();
                }
            }

            if (where.Owner is Container)
            {
                what.OnMoveToContainerEnd((Container)where.Owner);
            }
            else
            {
                what.OnMoveToSpawnPointEnd(where);
            }
            
            // Registration is skipped when a parent has an IMovableSpawnPointRegisterHandler. The
            // last argument is true when the object had a previous spawn point.
            if (where != null && where.GetComponentInParent<IMovableSpawnPointRegisterHandler>() == null)
            {
                where.RegisterMovable(what, false, true, what.PreviousSpawnPoint != null);
            }
            what.IsMoving = false;
        }
        currentMovable.Remove(what);
        if (callback != null)
            callback();

        Game.KitchenServices.KitchenInput.RefreshHover();
    }

    /// <summary>
    /// Interpolates a rigidbody pose with t from 0 to 1 (Unity clamps t), so 0.5 gives the midpoint
    /// and halfway rotation.
    /// </summary>
    private void LerpRigidbody(Rigidbody rigidbody, Vector3 startPosition, Quaternion startRotation, Vector3 endPosition, Quaternion endRotation, float t)
    {
        rigidbody.MovePosition(Vector3.Lerp(startPosition, endPosition, t));
        rigidbody.MoveRotation(Quaternion.Lerp(startRotation, endRotation, t));
    }

    /// <summary>
    /// Same interpolation as LerpRigidbody, written to a transform directly instead of through the
    /// rigidbody.
    /// </summary>
    private void LerpTransform(Transform transform, Vector3 startPosition, Quaternion startRotation, Vector3 endPosition, Quaternion endRotation, float t)
    {
        transform.position = Vector3.Lerp(startPosition, endPosition, t);
        transform.rotation = Quaternion.Lerp(startRotation, endRotation, t);
    }

    /// <summary>
    /// Polls every frame until the moving flag clears, then runs the optional callback.
    /// </summary>
    public IEnumerator WaitForMoveEnd(IMovable movable, System.Action callback = null)
    {
        while (movable.IsMoving)
        {
            yield return null;
        }

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Releases the object into physics along the camera's forward direction. It is unregistered
    /// from the hand and from its owner spawn point, flagged as thrown and returned to its own
    /// layer before the rigidbody becomes non-kinematic.
    /// </summary>
    public void Throw(IMovable movable, bool addForce = false, float throwForceModifier = 1f, bool withoutSound = false)
    {
        if (movable.CanThrow && multiPickCoroutine == null && !StandardActionsAreLocked)
        {
            if (Game.KitchenServices.KitchenInput.IsInPlayerHand(movable))
            {
                Player.Me.MainSpawnPoint.UnregisterMovable();
            }

            if (movable.OwnerSpawnPoint != null)
            {
                movable.OwnerSpawnPoint.UnregisterMovable();
            }

            if (OnThrowAction != null)
            {
                OnThrowAction();
            }

            movable.IsThrow = true;
            movable.OnThrow();

            MovableBackup.RevertLayer(movable);

            movable.PhysicsController.ThrowRigidbody.isKinematic = false;
            if (addForce)
            {
                // Impulse scales with the summed mass of child rigidbodies outside the
                // PredictCollision layer, so heavier objects get a proportionally larger push. For
                // example, mass 2 with throwForceMod 1, ThrowForce 3 and modifier 1 gives an
                // impulse of 6.
                float fullMass = 0;
                List<Rigidbody> rigidbodies = MovableBackup.GetComponentsInChildern<UnityEngine.Rigidbody>(movable.gameObject);
                foreach (Rigidbody rigidbody in rigidbodies)
                {
                    if (!rigidbody.gameObject.layer.Equals(LayerMask.NameToLayer("PredictCollision")))
                    {
                        fullMass += rigidbody.mass;
                    }
                }
                movable.PhysicsController.ThrowRigidbody.AddForce(Camera.main.transform.forward * fullMass * movable.PhysicsController.throwForceMod * Game.KitchenServices.KitchenInput.ThrowForce * throwForceModifier, ForceMode.Impulse);
                // Adds a random spin with torque magnitude up to 10.
                movable.PhysicsController.ThrowRigidbody.AddTorque(UnityEngine.Random.insideUnitSphere * 10);
            }
            else
            {
                // Without force the object is only woken, so it falls under gravity.
                movable.PhysicsController.ThrowRigidbody.WakeUp();
            }
            Game.KitchenServices.KitchenInput.RefreshHover();

            if (!withoutSound)
                MasterAudio.PlaySound3DAtTransform("Pick_Up_Throw_Item", movable.gameObject.transform);

            OnDrop?.Invoke();
        }
    }

    /// <summary>
    /// Same release as the other overload, but direction and force come from the caller.
    /// worldSpaceDirection is not normalised, so its length scales the impulse.
    /// </summary>
    public void Throw(IMovable movable, Vector3 worldSpaceDirection, bool addForce, float throwForce, bool withoutSound = false)
    {
        if (movable.CanThrow && multiPickCoroutine == null && !StandardActionsAreLocked)
        {
            if (Game.KitchenServices.KitchenInput.IsInPlayerHand(movable))
            {
                Player.Me.MainSpawnPoint.UnregisterMovable();
            }

            if (movable.OwnerSpawnPoint != null)
            {
                movable.OwnerSpawnPoint.UnregisterMovable();
            }

            if (OnThrowAction != null)
            {
                OnThrowAction();
            }

            movable.IsThrow = true;
            movable.OnThrow();

            MovableBackup.RevertLayer(movable);

            movable.PhysicsController.ThrowRigidbody.isKinematic = false;
            if (addForce)
            {
                float fullMass = 0;
                List<Rigidbody> rigidbodies = MovableBackup.GetComponentsInChildern<UnityEngine.Rigidbody>(movable.gameObject);
                foreach (Rigidbody rigidbody in rigidbodies)
                {
                    if (!rigidbody.gameObject.layer.Equals(LayerMask.NameToLayer("PredictCollision")))
                    {
                        fullMass += rigidbody.mass;
                    }
                }
                movable.PhysicsController.ThrowRigidbody.AddForce(worldSpaceDirection * fullMass * movable.PhysicsController.throwForceMod * throwForce, ForceMode.Impulse);
                movable.PhysicsController.ThrowRigidbody.AddTorque(UnityEngine.Random.insideUnitSphere * 10);
            }
            else
            {
                movable.PhysicsController.ThrowRigidbody.WakeUp();
            }
            Game.KitchenServices.KitchenInput.RefreshHover();

            if (!withoutSound)
                MasterAudio.PlaySound3DAtTransform("Pick_Up_Throw_Item", movable.gameObject.transform);

            OnDrop?.Invoke();
        }
    }

    /// <summary>
    /// Returns a parent object with children named 0 (start), 1 (middle) and 2 (end). When
    /// predictionGameObject is given, its existing three children are moved instead of new ones
    /// being made. Callers own the result and destroy it.
    /// </summary>
    private GameObject CreateMovePath(Transform start, Vector3 startPos, Quaternion startRot, Vector3 startOffset, Transform end, Vector3 endPos, Quaternion endRot, Vector3 endOffset, bool flatMove = false, GameObject predictionGameObject = null)
    {

        GameObject go = null;
        GameObject startGo = null;
        GameObject endGo = null;
        Transform middle = null;

        if (predictionGameObject == null)
        {
            go = new GameObject();
            startGo = new GameObject();
            endGo = new GameObject();
        }
        else
        {
            go = predictionGameObject;
            startGo = go.transform.GetChild(0).gameObject;
            endGo = go.transform.GetChild(2).gameObject;
        }

        Transform startT = startGo.transform;
        // Offsets are rotated by the reference transform, so a start offset of (0, 0.8, 0) stays
        // along the object's own up.
        startT.position = startPos + (start.rotation * startOffset);
        startT.rotation = startRot;

        Transform endT = endGo.transform;
        endT.position = endPos + (end.rotation * endOffset);
        endT.rotation = endRot;

        float pathDistanceModificationMultiplier;
        if (!flatMove)
        {
            pathDistanceModificationMultiplier = Vector3.Distance(startT.position, endT.position);
        }
        else
        {
            pathDistanceModificationMultiplier = 0;
        }

        if (predictionGameObject == null)
        {
            middle = CreatePathNode(startT, Vector3.zero);
        }
        else
        {
            middle = go.transform.GetChild(1);
        }

        // The middle node sits at the midpoint, raised to the higher endpoint plus 0.02 times the
        // distance (none for flatMove), then shifted along its own x by 0.1 times the distance.
        // For start (0,0,0) and end (2,1,0), about 2.236 apart: midpoint (1, 0.5, 0), height 1 +
        // 0.045, then a 0.224 sideways shift.
        middle.position = (startT.position + endT.position) / 2;
        middle.position = new Vector3(middle.position.x, Mathf.Max(startT.position.y, endT.position.y) + (0.02f * pathDistanceModificationMultiplier), middle.position.z);

        middle.rotation = Quaternion.Lerp(startRot, endRot, 0.5f);
        middle.position = middle.position + middle.rotation * new Vector3(0.1f * Vector3.Distance(startT.position, endT.position), 0f, 0f);

        startT.parent = go.transform;
        startT.gameObject.name = "0";
        middle.parent = go.transform;
        middle.gameObject.name = "1";
        endT.parent = go.transform;
        endT.gameObject.name = "2";
        return go;
    }

    /// <summary>
    /// Places a node at a local offset from origin and then unparents it; Unity keeps its world
    /// pose, so a zero offset leaves it at origin's position and rotation.
    /// </summary>
    private static Transform CreatePathNode(Transform origin, Vector3 localOffset)
    {
        GameObject node = new GameObject();
        node.transform.parent = origin;
        node.transform.localPosition = localOffset;
        node.transform.localRotation = Quaternion.identity;
        node.transform.localScale = Vector3.one;
        node.transform.parent = null;
        return node.transform;
    }


	/// <summary>
	/// State carried from the middle-node callback through the follow loop and the final tween.
	/// Path is replaced on every rebuild and MoveAcceleration grows by 0.025 each time.
	/// </summary>
	private class MoveMiddleData
	{
        public Rigidbody Rigidbody;
        public SpawnPoint Where;
        public IMovable What;
        public GameObject Path;
        public Quaternion StartRotation;
        public Quaternion EndRotation;
        public Vector3 MovableOffset;
        public Vector3 SpawnPointOffset;
        public bool IsPick;
        public float Duration;
        /// <summary>
        /// Seconds taken off each follow tween's half duration; it starts at 0.
        /// </summary>
        public float MoveAcceleration;
        public FixedJoint FixedJoint;
        public GameObject FixedJointGameObject;
        public OnMoveEndCallback Callback;
        public MoveMiddleData(Rigidbody rigidbody, SpawnPoint where, IMovable what, Quaternion startRotation, Quaternion endRotation, Vector3 movableOffset, Vector3 spawnPointOffset,
            bool isPick, float duration, FixedJoint fixedJoint, GameObject fixedJointGameObject, OnMoveEndCallback callback, GameObject path = null)
        {
            this.Rigidbody = rigidbody;
            this.Where = where;
            this.What = what;
            this.Path = path;
            this.StartRotation = startRotation;
            this.EndRotation = endRotation;
            this.MovableOffset = movableOffset;
            this.SpawnPointOffset = spawnPointOffset;
            this.IsPick = isPick;
            this.Duration = duration;
            this.FixedJoint = fixedJoint;
            this.FixedJointGameObject = fixedJointGameObject;
            this.Callback = callback;
            MoveAcceleration = 0f;
        }

}
}

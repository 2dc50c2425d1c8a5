using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Spawnpoints;
using LanleTix;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Base point for all Movables. Can have some restrictions and limits
/// </summary>
public class SpawnPoint : Tool
{
    [Header("SpawnPoint")]
    public float containerYRot = 0;
    public bool randomPosition = false;
    Transform randomPositionTarget;

    public event Action<IMovable> MovableRegistered;

    public event Action<IMovable> MovableUnregistered;

    public List<MovableDestination> movableDestinations = new List<MovableDestination>();

    [SerializeField] bool blockContext;

    [SerializeField] protected SpawnPoint parentSpawnPoint;

    public bool BlockContext => blockContext;

    public MovableDestination MainDestination => movableDestinations.Count > 0 ? movableDestinations[0] : MovableDestination.Any;

    public bool useSpawnRotation;

    public IMovable spawn;

    public Collider colliderToDisable;

    /// <summary>
    /// Should we allow Movable feature destination Move End setup? Controlled in Inspector by toggling Default Move To Cut/Peel Target?
    /// </summary>
    public virtual bool ProvideMoveEndSetup => false;

    [SerializeField] protected Transform whereToMove;
    /// <summary>
    /// Falls back to this point's own transform when no explicit target is assigned.
    /// </summary>
    public Transform WhereTo => whereToMove.IsNotNull() ? whereToMove : transform;

    public List<int> uniqueId;

    public List<int> uniqueIdToBlock;

    public bool changeMovableKinematicOnRegister = false;
    public bool changeMovableKinematicValue = false;
    bool changeMovableKinematicBackup = false;

    /// <summary>
    /// This is true only when the owner is a WorkStand and that stand is disabled.
    /// </summary>
    public bool OwnerDisabled => Owner is WorkStand stand && stand.Disabled;

    public string onRegisterMovableSound;
    public string onUnregisterMovableSound;
    public float onRegisterMovableSoundDelay;
    public float onUnregisterMovableSoundDelay;

    /// <summary>
    /// In MomTime, we dont want movables to be unregistered from this SpawnPoint at OnLeftClick
    /// </summary>
    public bool OnlyOneObjectOnSpawnPoint;
    
    /// <summary>
    /// Walkaround for LockTransfer button being possible to press after Transfer is already done, but animation of window isnt complete.
    /// </summary>
    public bool LockTransferContext;

    public bool IsLocked { get; set; }

    /// <summary>
    /// Movable that lays on the workstand should detach from container to return to cutting board.
    /// </summary>
    public virtual bool ClearOnDetachFromContainer => true;

    [SerializeField] protected bool ShowOutlineOnlyOnProperMovable = true;

    /// <summary>
    /// Updates and shows hint if player holds Movable thath can be moved to this SpawnPoint.
    /// </summary>
    public virtual void Update()
    {
        TryDisplayHint();
    }

    protected virtual void TryDisplayHint()
    {
        if(Player.Me.ActiveMovable.IsNull() || RepairMode.Me.IsActive)
        {
            return;
        }
        
        if(IsProperMovableDestination() && IsHovered)
        {
            Game.Input.LeftClick.ShowUIHint("tut_put");
        }
    }

    void SetParentSpawnPoint(SpawnPoint sp) => parentSpawnPoint = sp;

    public bool InHand => this is PlayerHandSpawnPoint;

    public override void Awake()
    {
        base.Awake();
        if (randomPosition)
        {
            // Creates a child transform at this point with an identity local pose. It exists only
            // when randomPosition is enabled.
            randomPositionTarget = new GameObject().transform;
            randomPositionTarget.parent = transform;
            randomPositionTarget.localPosition = Vector3.zero;
            randomPositionTarget.localRotation = Quaternion.identity;
            randomPositionTarget.localScale = Vector3.one;
        }
               
    }
    

    public virtual void Start()
    {
    }

    public override string ToString()
    {
        return name + (spawn != null ? " " + spawn.ToString() : "");
    }

    /// <summary>
    /// Sets whether Movable is busy.
    /// </summary>
    /// <param name="desiredValue"></param>
    public void SetIsBusy(bool desiredValue)
    {
        IsBusy = desiredValue;
    }

    /// <summary>
    /// Returns position where movable should go.
    /// </summary>
    /// <param name="movable">Movable.</param>
    /// <returns>Position.</returns>
    public virtual Vector3 GetMoveEndPosition(IMovable movable)
    {
        return transform.position;
    }

    /// <summary>
    /// Returns rotation with what movable should be registered.
    /// </summary>
    /// <param name="movable">Movable.</param>
    /// <returns>Rotation.</returns>
    public virtual Quaternion GetMoveEndRotation(IMovable movable)
    {
        return transform.rotation;
    }

    /// <summary>
    /// Register Movable into this SpawnPoint.
    /// </summary>
    /// <param name="toRegister">Movable to register.</param>
    /// <param name="copy">Is Movable just a copy.</param>
    /// <param name="pay">Should we pay for Product.</param>
    public virtual void RegisterMovable(IMovable toRegister, bool copy = false, bool pay = false, bool playSound = true, bool fromSave = false)
    {
        if (toRegister.IsNull())
        {
            Debug.LogError("Cannot register null MOVABLE!");
            return;
        }

        // A copy updates ownership and fires events but never becomes this point's spawn. It also
        // skips the workstand registration, physics hook and sound.
        if (!copy)
        {
            spawn = toRegister;
        }

        toRegister.Owner = Owner;
        toRegister.OwnerSpawnPoint = this;
        toRegister.RegisterToSpawnPoint(this);

        if (!copy)
        {
            if (Owner is WorkStand stand)
            {
                stand.ActiveMovable = toRegister;
                
                if (toRegister is Container container)
                {
                    stand.RegisterContainer(container);
                    // While a container sits on the stand, clicks on this point are disabled.
                    // Unregistering the container turns them back on.
                    ClickAllowed = false;
                }
                if(toRegister is Product product)
                {
                    stand.RegisterProduct(product, pay);
                }
                if(toRegister is ProductPart productPart)
                {
                    stand.RegisterPart(productPart, pay);
                }
                if (toRegister is Tool tool)
                {
                    stand.RegisterTool(tool);
                }
            }

            // Container-owned points do not keep a spawn reference. This lets the container accept
            // more items through the same point.
            if(Owner is Container)
            {
                spawn = null;
            }

            if (toRegister.PhysicsEnabled)
            {
                toRegister.PhysicsController.OnRegisterToSpawnPoint(this);
            }

            if (playSound && !string.IsNullOrEmpty(onRegisterMovableSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(onRegisterMovableSound, transform, 1f, null, onRegisterMovableSoundDelay);
            }

        }

        if (changeMovableKinematicOnRegister)
        {
            // The original kinematic state is stored here and restored on unregister. A second
            // register before an unregister overwrites the stored value.
            changeMovableKinematicBackup = toRegister.PhysicsController.MoveRigidbody.isKinematic;
            toRegister.PhysicsController.MoveRigidbody.IsKinematicExtended(changeMovableKinematicValue);
        }

        if (colliderToDisable.IsNotNull())
        {
            colliderToDisable.enabled = false;
        }

        InvokeOnMovableRegistered(toRegister);
        // IsBusy is set after the event fires, so listeners still see the previous busy state.
        IsBusy = true;
    }

    /// <summary>
    /// Unregisters the current spawn, passing the call up to the parent point first. With no spawn,
    /// this only clears the busy flag and returns null.
    /// </summary>
    public IMovable UnregisterMovable()
    {
        if(spawn != null)
        {
            // The parent releases its own spawn before this point releases its spawn.
            if(parentSpawnPoint.IsNotNull())
            {
                parentSpawnPoint.UnregisterMovable();
            }
            return UnregisterMovable(spawn);
        }
        
        IsBusy = false;
        return null;
    }

    protected void InvokeOnMovableRegistered(IMovable what)
    {
        MovableRegistered?.Invoke(what);
    }

    protected void InvokeOnMovableUnregistered(IMovable what)
    {
        MovableUnregistered?.Invoke(what);
    }

    /// <summary>
    /// Unregister Movable from this SpawnPoint.
    /// </summary>
    /// <param name="what">Movable that we want to detach.</param>
    public virtual IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
    {
        if (what.IsNull())
        {
            return null;
        }

        // A different item than the current spawn is only detached from its point link. Ownership
        // and the spawn stay untouched, and null is returned.
        if (ShouldBlockUnregister(what))
        {
            what.UnRegisterFromSpawnPoint();
            return null;
        }

        spawn = null;

        // The item may already belong to another point. In that case only the collider and event
        // steps below run.
        if (what.OwnerSpawnPoint == this) //not always true
        {
            what.UnRegisterFromSpawnPoint();
            what.Owner = null;
            // This is read before OwnerSpawnPoint is cleared on the next line, so
            // PreviousSpawnPoint keeps this point.
            what.PreviousSpawnPoint = what.OwnerSpawnPoint;

            what.OwnerSpawnPoint = null;

            // Child points pass workstand bookkeeping up to their parent instead of touching the
            // stand directly.
            if(parentSpawnPoint.IsNotNull())
            {
                parentSpawnPoint.UnregisterMovable(what, stayInHand);
            }
            else if(Owner is WorkStand stand)
            {
                stand.ActiveMovable = null;
                if (what is Product product)
                {
                    stand.UnregisterProduct(product);
                }

                if (what is ProductPart productPart)
                {
                    stand.UnregisterPart(productPart);
                }

                if (what is Tool tool)
                {
                    stand.UnregisterTool(tool);
                }

                if (what is Container container)
                {
                    stand.UnregisterContainer(container);
                    ClickAllowed = true;
                }
            }

            if (what.PhysicsEnabled)
            {
                what.PhysicsController.OnUnregisterFromSpawnPoint(this);
            }
            
            // The stored value is restored even for items that were registered as copies, since
            // copies also change the state.
            if (changeMovableKinematicOnRegister)
            {
                what.PhysicsController.MoveRigidbody.IsKinematicExtended(changeMovableKinematicBackup);
            }

            if (!string.IsNullOrEmpty(onUnregisterMovableSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(onUnregisterMovableSound, transform);
            }
        }

        if (colliderToDisable.IsNotNull())
        {
            colliderToDisable.enabled = true;
        }

        // This event fires even when the ownership block was skipped.
        if (MovableUnregistered.IsNotNull())
        {
            MovableUnregistered(what);
        }
        
        return what;
    }

    protected virtual bool ShouldBlockUnregister(IMovable what)
    {
        // Blocks the call only when something is held and it differs from the given item. An empty
        // point accepts any unregister.
        return spawn.IsNotNull() && (what != spawn);
    }

    /// <summary>
    /// Grabs Movable from this SpawnPoint if it has some.
    /// </summary>
    public override void OnLeftClick()
    {
        if (ContextStrategyController.Me.IsCurrentContextMode || RepairMode.Me.IsActive || Mop.IsActive || IsLocked)
        {
            return;
        }

        // An occupied point passes the click to its item, except in one-object mode, where the
        // item stays put.
        if (spawn.IsNotNull())
        {
            if (OnlyOneObjectOnSpawnPoint)
            {
                return;
            }
            spawn.OnLeftClick();
        }
        else if (!OwnerDisabled && Player.Me.ActiveMovable.IsNotNull())
        {
            DetermineWhatToDoWithMovable(Player.Me.ActiveMovable, null);
        }
    }

    protected virtual void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
    {
        if (CheckDestination(movable, this))
        {
            ActionsManager.Me.Drop(this, callback);
        }
    }

    /// <summary>
    /// If we have somethinf bound to this SpawnPoint (container) use it.
    /// </summary>
    public override bool OnLeftHold()
    {
        if(Owner is Container)
        {
            return Owner.OnLeftHold();
        }

        return spawn.IsNotNull() && spawn.OnLeftHold();
    }

    /// <summary>
    /// Scrolls Movable in this SpawnPoint (rotates).
    /// </summary>
    /// <param name="next"></param>
    public override bool OnScroll(bool next)
    {
        if(Owner is Container)
        {
            return Owner.OnScroll(next);
        }

        if (spawn.IsNotNull())
        {
            return spawn.OnScroll(next);
        }

        return base.OnScroll(next);
    }

    /// <summary>
    /// Check is SpawnPoint is destination for Movable that player const holds.
    /// </summary>
    /// <returns></returns>
    protected virtual bool IsProperMovableDestination()
    {
        if (ShowOutlineOnlyOnProperMovable)
        {
            // Points with no destinations, or only None entries, match any held item for
            // highlighting.
            if (movableDestinations.Count > 0 && movableDestinations.Any(dest => dest != MovableDestination.None))
            {
                IMovable movable = Player.Me.ActiveMovable;
                if (movable.IsNull())
                {
                    return false;
                }
                
                if(uniqueIdToBlock != null && uniqueIdToBlock.Contains(movable.UniqueId))
                {
                    return false;
                }

                // In UniqueID mode only the ID list decides, and the destination types are
                // ignored.
                if(movableDestinations.Contains(MovableDestination.UniqueID))
                {
                    return uniqueId.Contains(movable.UniqueId);
                }
                
                if(!movable.PossibleDestinations.Any(destination => movableDestinations.Contains(destination)))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Highlight this SpawnPoint if players Movable fits this point.
    /// </summary>
    /// <param name="over"></param>
    /// <param name="beforeClick"></param>
    /// <param name="lookForRange"></param>
    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        if(Owner is Container)
        {
            Owner.OnHover(over, beforeClick);
            return;
        }

        // A point that rejects the held item still gets a hover-off call, which clears any
        // highlight.
        if (!IsProperMovableDestination())
        {
            base.OnHover(false, beforeClick);
            return;
        }

        base.OnHover(over, beforeClick);

        if (over)
        {
            shouldDisplayOnHover = true;
            // A new coroutine starts on every hover-over. The flag set above is what lets earlier
            // ones stop displaying.
            StartCoroutine(DisplayOnHover());
        } else
        {
            shouldDisplayOnHover = false;
        }
    }

    protected override void sendInfoToHoverWindow()
    {
        if (spawn.IsNotNull())
        {
            if (spawn is Product product)
            {
                GUIKitchen.Me.hoverWindow.Show(product);
            }
            else if (spawn is MovableTool movableTool)
            {
                GUIKitchen.Me.hoverWindow.Show(movableTool);
            }
            else if (spawn is Container container)
            {
                GUIKitchen.Me.hoverWindow.Show(container);
            }
        }
    }
    
    /// <summary>
    /// Offset of movables in spawnpoint []. Calculated on private method above. It used to be overwritten by child-classes, but now its used as private on base class as this pettern is used on 99% of cases with minor random offset differences.
    /// </summary>
    public virtual Vector3 MoveOffset(IMovable movable)
    {
        Renderer movableRenderer = movable.PhysicsController.CurrentRenderer;
        if (movableRenderer.IsNull())
        {
            // Items without a current renderer cannot be measured, so no offset is applied.
            return Vector3.zero;
        }

        Bounds movableBounds = movableRenderer.bounds;
        Vector3 offset = Vector3.zero;

        // Spawn points not owned by a container get no offset at all, not even the random one.
        if(!(Owner is Container ownerAsContainer))
        {
            return offset;
        }

        // A held container, when the player has one, takes precedence over the owning container
        // for offset purposes.
        Container container = Player.Me.ActiveContainer ? Player.Me.ActiveContainer : ownerAsContainer;
        Container movableAsContainer = movable as Container;

        if(randomPosition)
        {
            // _randomOffset is used as a min/max range, so its x should not exceed its y. The same
            // range is applied independently on X and Z.
            offset += new Vector3(UnityEngine.Random.Range(_randomOffset.x, _randomOffset.y), 0, UnityEngine.Random.Range(_randomOffset.x, _randomOffset.y));
        }
        if (container.IsNotNull())
        {
            // Applies the stacking offset unless the moving item is the very container being
            // filled. That avoids stacking a container on top of itself.
            if (movableAsContainer.IsNull() || (movableAsContainer.IsNotNull() && movableAsContainer != container))
            {
                offset += GetTakenMovableOffsetBasedOnAngle(movableBounds);
                if (container.movables.Count > 0)
                {
                    CalculateOffsetBasedOnMovablesInContainer(container, ref offset);
                }
            }
        }

        if (container.IsNotNull() || Game.KitchenServices.KitchenInput.CurrentHovered is Container)
        {
            // Applies the item's own pivot correction only when it is set to something other than
            // zero.
            if (movable.MoveToContainerPivot.IsNotNull() && movable.MoveToContainerPivot != Vector3.zero)
            {
                offset += movable.MoveToContainerPivot;
            }
        }


        return offset;
    }

    /// <summary>
    /// Gets a correct position to put a movable into. If without doubt this method seems to be verbose, it could be simplified to be a couple of row only
    /// But I believe the following verbosity helps future generations to read and understand the idea better. So let it be here until the time when the following implementation changes
    /// It happened. Forget the verbosity, not needed. Take your pills.
    /// </summary>
    /// <param name="takenMovable">Movable that wants to get in this spawnpoint.</param>
    /// <returns>Move offset from the middle point of the spawn point.</returns>
    private Vector3 GetTakenMovableOffsetBasedOnAngle(Bounds takenMovable)
    {
        Vector3 playerMovableRotation = Player.Me.HandSpawnPoint.transform.localRotation.eulerAngles;
        // Adds the X and Z Euler angles of the hand. Unity reports these in 0–360, so a small
        // negative tilt reads near 360 and clamps to full fill.
        float takenMovableDesiredAngle = Mathf.Abs(playerMovableRotation.x) + Math.Abs(playerMovableRotation.z);
        // Blends between half the item's height and half its depth by how tilted the hand is. At
        // 0° the Y extent is used, at 45° the midpoint, and at 90° or more the Z extent.
        var zOffsetOtherMovable = Mathf.Lerp(takenMovable.extents.y, takenMovable.extents.z, RightAngleFill(takenMovableDesiredAngle));
        return new Vector3(0, zOffsetOtherMovable, 0);
    }

    /// <summary>
    /// Calculates a fill percent from <see cref="angle"/> to 90.
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    private float RightAngleFill(float angle)
    {
        // Maps 0–90 to 0–1 and clamps anything beyond. For example, 30 gives 0.333 and 200 gives
        // 1.
        return Mathf.Clamp01(angle / 90);
    }

    /// <summary>
    /// Calculates an offset of placed movables using provided _offset as a source for calculations.
    /// </summary>
    /// <param name="ref _offset">Supplied offset.</param>
    /// <param name="container">Container for calculating purposes.</param>
    private void CalculateOffsetBasedOnMovablesInContainer(Container container, ref Vector3 offset)
    {
        if (container.IsNull())
        {
            return;
        }

        List<IMovable> movablesAbove = GetMovablesAboveContainer(container);

        if (movablesAbove.IsNull() || movablesAbove.Equals(null) || !movablesAbove.Any())
        {
            return;
        }

        // Items of the BurnPart type are excluded from the stack height calculation.
        movablesAbove.RemoveAll(x => x is BurnPart);

        // Items without a current renderer are removed before sorting, because the sort key reads
        // their bounds.
        movablesAbove = movablesAbove.Where(x => x.PhysicsController.CurrentRenderer != null).OrderByDescending(x => x.PhysicsController.CurrentRenderer.bounds.max.y).ToList();

        // Walks down the stack, sorted by top height, and keeps only the upper touching group.
        // When an item's top sits more than 0.05 below the bottom of the one above it, everything
        // above is dropped. With tops at 1.0, 0.9 and 0.5, and the second item's bottom at 0.8,
        // the third item starts a gap, so the first two are removed and the list restarts from the
        // third.
        for (int i = 1; i < movablesAbove.Count; i++)
        {
            if (movablesAbove[i].PhysicsController.Renderers[0].bounds.max.y <
                movablesAbove[i - 1].PhysicsController.Renderers[0].bounds.min.y - 0.05f)
            {
                movablesAbove.RemoveRange(0, i);
                // RemoveRange shifts the list left by i, so stepping i back keeps the comparison
                // against the new neighbour. The loop's increment then continues from the right
                // place.
                i--;
            }
        }

        if (movablesAbove.IsNull() || movablesAbove.Count == 0)
        {
            return;
        }

        Bounds boundsOfTheHighestMovable = movablesAbove.First().PhysicsController.Renderers[0].bounds;
        // Uses the absolute vertical distance from the container's main point to the chosen item's
        // centre, so the result is the same whichever side of that point the centre lies.
        var zOffset = Mathf.Abs(boundsOfTheHighestMovable.center.y - container.MainSpawnPoint.transform.position.y);

        // Adds the full height of the highest item on top of its centre distance. With a centre
        // 0.2 above the point and a height of 0.1, the offset grows by 0.3.
        offset += new Vector3(0, zOffset + boundsOfTheHighestMovable.size.y, 0);
    }

    /// <summary>
    /// Gets a list of Movables above a container.
    /// </summary>
    /// <param name="container">Container that we need to get a list of movables from.</param>
    /// <returns>List of IMovables that are inside a container.</returns>
    private List<IMovable> GetMovablesAboveContainer(Container container)
    {
        Bounds containerBounds = container.PhysicsController.CurrentRenderer.bounds;
        Vector3 centerPoint = containerBounds.center;
        Vector3 size = containerBounds.extents;
        Vector3 containerUpVector = transform.up;
        Quaternion containerRotation = transform.rotation;

        int movableLayerMask = LayerMask.GetMask("Ingredient");
        // Casts the container's renderer box upward by one unit and collects the Ingredient-layer
        // hits. Distinct removes repeated hits on several colliders of one item.
        List<IMovable> movables = Physics.BoxCastAll(centerPoint, size, containerUpVector, containerRotation, 1f, movableLayerMask)
            .Select(x => x.transform.gameObject.TryGetComponent<IMovable>()).Distinct().ToList();

        // Drops hits with no IMovable, items still moving (squared speed above 0.01), and the
        // container itself, so only settled contents count toward the stack.
        movables.RemoveAll(x => x.IsNull() || (x.IsNotNull() && (IsVeloctiyCorrect(x) || IsMovableEqualContainer(x, container))));

        return movables;
    }

    /// <summary>
    /// Checks are movable velocity correct in current frame.
    /// </summary>
    /// <param name="movable">Movable to check veloctity.</param>
    /// <returns>Is movables velocity more than 0.</returns>
    private bool IsVeloctiyCorrect(IMovable movable) => movable.PhysicsController.MoveRigidbody.velocity.sqrMagnitude > 0.01f;

    /// <summary>
    /// Checks if a movable is a container and the same as the second container param.
    /// </summary>
    /// <param name="movable">IMovable</param>
    /// <param name="container">Container </param>
    /// <returns></returns>
    private bool IsMovableEqualContainer(IMovable movable, Container container)
    {
        if (!(movable is Container movableAsContainer))
        {
            return false;
        }
        else
        {
            return movableAsContainer == container;
        }
    }

    protected virtual bool CheckMove(IMovable movable)
    {
        return true;
    }

    /// <summary>
    /// Check if Movable can move in SpawnPoint.
    /// </summary>
    public static bool CheckDestination(IMovable movable, SpawnPoint spawnPoint, bool ignoreAny = false)
    {
        return CheckDestination(movable, spawnPoint, out _, ignoreAny);
    }
    
    /// <summary>
    /// Did the same thing as CheckMove, but it also returns exit code if failed in MoveCode out variable for u to use exit code.
    /// </summary>
    /// <param name="movable"></param>
    /// <param name="spawnPoint"></param>
    /// <param name="ignoreAny"></param>
    /// <returns></returns>
    public static bool CheckDestination(IMovable movable, SpawnPoint spawnPoint, out MoveCode moveCode, bool ignoreAny = false)
    {
        if (spawnPoint.IsNull() || movable.IsNull())
        {
            moveCode = MoveCode.SpawnPoint_Destination_Null;
            return false;
        }

        //Quick Fix
        if (spawnPoint is SpawnPointThatSpawnsProductPart)
        {
            moveCode = MoveCode.SpawnPoint_FreeSpace;
            return true;
        }

        //Add blocked / Lock BlockID;
        if(spawnPoint.uniqueIdToBlock != null && spawnPoint.uniqueIdToBlock.Contains(movable.UniqueId))
        {
            moveCode = MoveCode.SpawnPoint_UniqueId_BLOCKED;
            return false;
        }

        //Block Riffle From Walls, Block Container on Walls, sudgest using spawnpoint groups:
        if(Player.Me.ActiveMovable is Shelter.Rifle && !(spawnPoint is Shelter.WeaponHolder))
        {
            moveCode = MoveCode.SpawnPoint_UniqueId_BLOCKED;
            return false;
        }

        //Check for uniqueId so it overcomes other conditions that may be problematic.
        if (spawnPoint.movableDestinations.Contains(MovableDestination.UniqueID))
        {
            bool uniqueIdResult = spawnPoint.uniqueId.Contains(movable.UniqueId);
            moveCode = uniqueIdResult ? MoveCode.Ok : MoveCode.SpawnPoint_UniqueId;
            return uniqueIdResult;
        }

        // check if movable has new possibleDestinations, otherwise only use the destination that spawnpoint provide
        if (spawnPoint.movableDestinations.Count > 0 && !spawnPoint.movableDestinations.Contains(MovableDestination.Any))
        {
            bool matchingDestination = false;

            // Destination order does not matter; one match anywhere is enough.
            foreach (MovableDestination destination in movable.PossibleDestinations)
            {
                if (spawnPoint.movableDestinations.Contains(destination))
                {
                    matchingDestination = true;
                }
            }

            if (!matchingDestination)
            {
                moveCode = MoveCode.SpawnPoint_Destination;
                return false;
            }
        }

        if (!spawnPoint.CheckMove(movable))
        {
            moveCode = MoveCode.SpawnPoint_Function;
            return false;
        }

        moveCode = MoveCode.Ok;
        return true;
    }

    /// <summary>
    /// Gets a boolean value if a spawnpoint has same movable destinations with params.
    /// </summary>
    /// <param name="source">Source List of movable destinations to check if they are equal to each other.</param>
    /// <returns>Mathes between currentspawnpoint destinations and passed movable destinations.</returns>
    public bool HasCommonDestinationsWith(List<MovableDestination> source)
    {
        return HaveCommonDestinations(movableDestinations, source);
    }

    private static bool HaveCommonDestinations(List<MovableDestination> one, List<MovableDestination> two)
    {
        return one.Intersect(two).ToList().Count > 0;
    }

    /// <summary>
    /// Gets a boolean value if a spawnpoint has same movable destinations with params.
    /// </summary>
    /// <param name="source">Source List of movable destinations to check if they are equal to each other.</param>
    /// <param name="source">Source Array of movable destinations to check if they are equal to each other.</param>
    /// <returns>Mathes between currentspawnpoint destinations and passed movable destinations.</returns>
    public bool HasCommonDestinationsWith(List<MovableDestination> source, MovableDestination[] destinations)
    {
        return HaveCommonDestinations(movableDestinations, source, destinations);
    }

    public bool HasDestination(MovableDestination m)
    {
        return movableDestinations != null && movableDestinations.Contains(m);
    }

    private static bool HaveCommonDestinations(List<MovableDestination> one, List<MovableDestination> two, MovableDestination[] destinations)
    {
        // Any null input counts as no common destination.
        if(one.IsNull() || two.IsNull() || destinations.IsNull())
        {
            return false;
        }

        // Compares as sets, so duplicates do not change the result. True means a destination
        // exists in all three collections.
        return one.Intersect(two).Intersect(destinations.ToList()).ToList().Count > 0;
    }

    /// <summary>
    /// Create SpawnPoint with light highlight and only one allowed Movable - useful when we do need to show that you can drop object at the place, but there is no need for creation additional destinations.
    /// </summary>
    public static SpawnPoint CreateTemporarySpawnPointDestroyedOnUnregisterMovable(Vector3 position)
    {
        TemporarySpawnpointDestroyedOnUnregisterMovable spawnPoint = new GameObject
        {
            transform = { position = position }
        }.AddComponent<TemporarySpawnpointDestroyedOnUnregisterMovable>();
        // Any allows every item, and the resulting point removes itself after its item is taken.
        spawnPoint.movableDestinations = new List<MovableDestination> { MovableDestination.Any };

        return spawnPoint;
    }
    
    /// <summary>
    /// Create SpawnPoint with light highlight in defined position. When Movable added on this SpawnPoint - it goes to position stored in variable.
    /// </summary>
    /// <returns>Created SpawnPoint.</returns>
    public static Spawnpoints.TemporarySpawnpoint CreateTemporarySpawnPointDestroyedOnRegisterMovable(Vector3 position, SpawnPoint owner = null)
    {
        if (owner.IsNotNull())
        {
            return CreateTemporarySpawnPointDestroyedOnRegisterMovable(position, owner.transform.rotation, owner);
        }
        else
        {
            return CreateTemporarySpawnPointDestroyedOnRegisterMovable(position, Quaternion.identity, owner);
        }
    }

    /// <summary>
    /// Create SpawnPoint with light highlight in defined position and rotation. When Movable added on this SpawnPoint - it goes to position stored in variable.
    /// </summary>
    /// <returns>Created SpawnPoint.</returns>
    public static Spawnpoints.TemporarySpawnpoint CreateTemporarySpawnPointDestroyedOnRegisterMovable(Vector3 position, Quaternion rotation, SpawnPoint owner = null)
    {
        GameObject go = new GameObject();
        Spawnpoints.TemporarySpawnpoint spawnpoint = go.AddComponent<Spawnpoints.TemporarySpawnpoint>();

        if (owner.IsNotNull())
        {
            // The child id is the owner's id plus a random value from 0 to 999, so two children of
            // one owner can end up with the same id.
            spawnpoint.id = owner.id + (int)(UnityEngine.Random.value * 1000);
            Game.KitchenServices.Tools?.RegisterNonZeroTool(spawnpoint);

            go.transform.SetParent(owner.transform);
            
            // The owner's list is assigned by reference, so later edits to either point affect
            // both. The ID lists are copied only when UniqueID is present.
            spawnpoint.movableDestinations = owner.movableDestinations;
            if(spawnpoint.movableDestinations.Contains(MovableDestination.UniqueID))
            {
                spawnpoint.uniqueId = new List<int>(owner.uniqueId);
                spawnpoint.uniqueIdToBlock = new List<int>(owner.uniqueIdToBlock);
            }
            // Linking the owner makes unregistering from this temporary point also release through
            // the owner.
            spawnpoint.SetParentSpawnPoint(owner);
            // The child is added to the owner's spawnPoints list.
            owner.spawnPoints.Add(spawnpoint);
        }

        go.transform.position = position;
        go.transform.rotation = rotation;

        // A lifetime of -1 is passed to InitLifetime.
        spawnpoint.InitLifetime(-1);
        return spawnpoint;
    }


    /// <summary>
    /// Logs every SpawnPoint that allows only one object.
    /// </summary>
    [ContextMenu("Find all")]
    public void FindAllWithOne()
    {
        var ALL = FindObjectsOfType<SpawnPoint>().ToList();
        foreach (var sp in ALL)
        {
            if (sp.OnlyOneObjectOnSpawnPoint)
            {
                Debug.LogError(sp.name);
            }
        }
    }

    [SerializeField] private Vector2 _randomOffset;

    /// <summary>
    /// Destroy movable agains this SpawnPoint.
    /// </summary>
    public virtual void DestroyMovable()
    {
        if (spawn != null)
        {
            // A container's contents are cleared before the container object is destroyed.
            if (spawn is Container container)
            {
                container.ClearAllContains();
            }

            if (spawn.gameObject != null)
            {
                UnityEngine.Object.Destroy(spawn.gameObject);
            }

            // The spawn is cleared without any unregister call, so no events fire and workstand
            // bookkeeping is not updated.
            spawn = null;
        }
    }
}

/*
 * A movable tool that carries products caught by its ToolTrigger. While it is the active tool and
 * not moving, each shift release builds a clone of _collidersToClone. The clone follows the
 * spatula every frame and takes the caught movables as children, and the original colliders are
 * moved to the "InContainer" layer. Each shift press tears this down again. Pick, drop and throw
 * reset the colliders, mostly after a coroutine sees IsMoving change. Caught movables are made
 * kinematic while the tool moves and released when it stops.
 */
using LanleTix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class SpatulaController : MovableTool, IMovableSpawnPointRegisterHandler
{
    #region Fields

    /// <summary>
    /// Source of the caught movables that collider swaps and kinematic changes act on; Awake logs
    /// an error when it is unassigned.
    /// </summary>
    public ToolTrigger TTrigger;

    [SerializeField]
    private GameObject _collidersToClone;
    /// <summary>
    /// Tested with Unity's overloaded null check, so it reads as null once a Destroy has taken
    /// effect, even though SetDefaultColliders never resets the field.
    /// </summary>
    private GameObject _clonedColliders = null;
    private MovableBackup _mbCollidersToClone;

    /// <summary>
    /// Edge flag for shift, so each press or release swaps colliders only once. It starts true, so
    /// the first active frame with shift up builds the clone.
    /// </summary>
    private bool _canChangeColliders = true;
    #endregion


    #region Methods

    public override void Awake()
    {
        base.Awake();
        Game.SaveLoadManager.RegisterToSave(this);
        if (TTrigger == null)
        {
            Debug.LogErrorFormat("Tool trigger is null - {0}", gameObject.name);
        }
    }

    private void Start()
    {
        // Run in Start so the backup exists before the collider swaps, which call
        // _mbCollidersToClone without a null check.
        GetMovableBackup();
    }

    public override void Update()
    {
        base.Update();
        UpdateColliders();
    }

    public override void OnMoveStart(SpawnPoint to)
    {
        base.OnMoveStart(to);
        // Once the move has really begun, caught movables are parented to the original collider
        // object and made kinematic so they travel with it.
        StartCoroutine(WaitForStartMove(() => SetMovablesKinematic(_collidersToClone.transform, true)));
    }

    public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
    {
        base.OnMoveEnd(to, offset);
        // Unparents the caught movables, makes them non-kinematic again and clears the trigger's
        // captured item.
        SetMovablesKinematic(null, false);
        TTrigger.RemoveCapturedItem();
    }

    public override void OnThrow()
    {
        base.OnThrow();
        TTrigger.RemoveCapturedItem();
        OnThrowUpdateColliders();
    }

    public override SpawnPoint OnPick(SpawnPoint where)
    {
        OnPickUpdateColliders(false);
        return base.OnPick(where);
    }

    public override SpawnPoint OnDrop(SpawnPoint where)
    {
        OnDropUpdateColliders();
        return base.OnDrop(where);
    }

    /// <summary>
    /// Updates the colliders as you're holding shift, by selecting which collider setup it should have.
    /// </summary>
    public void UpdateColliders()
    {
        // Example: the flag is true and shift is up, so the second branch builds clones and sets
        // the flag false. Pressing shift then sets it true and destroys the clone.
        if (Player.Me.ActiveTool == this && !Player.Me.IsMoving)
        {
            // This tool is active
            TTrigger.gameObject.SetActive(true);
            if (Game.KitchenServices.KitchenInput.Shift && _canChangeColliders == false)
            {
                // Shift has been pressed 
                _canChangeColliders = true;

                if (_clonedColliders != null)
                {
                    SetDefaultColliders();
                }
            }
            else if (!Game.KitchenServices.KitchenInput.Shift && _canChangeColliders == true)
            {
                // Shift has been released
                _canChangeColliders = false;

                if (_clonedColliders == null)
                {
                    SetClonedColliders(false);
                }
            }
        }
        else if (Player.Me.ActiveTool == null && !LanleTix.Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
        {
            // Tool has been dropped
            TTrigger.gameObject.SetActive(IsMoving);
        }

        // Force the cloned colliders to stay with the parent
        if (_clonedColliders != null)
        {
            // The clone is instantiated without a parent, so its pose is copied here every frame.
            _clonedColliders.transform.position = transform.position;
            _clonedColliders.transform.rotation = transform.rotation;
        }
    }

    /// <summary>
    /// Updates the colliders and disables the trigger.
    /// </summary>
    public void OnPickUpdateColliders(bool isPickedOnContainer = false)
    {
        // After the move ends, the trigger is switched off and back on at the end of the frame.
        // Only then is any old clone torn down and a new one built.
        StartCoroutine(WaitForEndMove(
            () =>
            {
                TTrigger.gameObject.SetActive(false);
                Game.Coroutines.StartWaitForEndOfFrame(() =>
                {
                    TTrigger.gameObject.SetActive(true);
                    if (_clonedColliders != null)
                    {
                        SetDefaultColliders();
                    }
                    SetClonedColliders(false);
                });
            }));
    }

    /// <summary>
    /// Updates the colliders.
    /// </summary>
    public void OnDropUpdateColliders()
    {
        // Dropping restores the default colliders only after the move finishes; throwing restores
        // them at once.
        StartCoroutine(WaitForEndMove(SetDefaultColliders));
    }

    /// <summary>
    /// Updates the colliders.
    /// </summary>
    public void OnThrowUpdateColliders()
    {
        SetDefaultColliders();
    }

    public void OnDestroyUpdateColliders()
    {
        if (_clonedColliders != null)
        {
            Destroy(_clonedColliders);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnDestroyUpdateColliders();
    }

    public void SetDefaultColliders()
    {
        if (_collidersToClone == null)
        {
            return;
        }

        // Undoes the layer changes made in SetClonedColliders.
        _mbCollidersToClone.RevertBackupLayer(true);
        _mbCollidersToClone.RevertLayer();

        // We clean the toolTrigger, parenting the products objects with it not with the clonedCollider
        foreach (IMovable movable in TTrigger.Movables)
        {
            // Every movable is unparented first, because destroying the clone would otherwise
            // destroy the children it carries.
            movable.PhysicsController.MovableBackup.Detach();
            movable.gameObject.SetParentWithBones(null);
        }

        Destroy(_clonedColliders);
    }

    public void SetClonedColliders(bool isPickedOnContainer = false)
    {
        if (_collidersToClone == null)
        {
            return;
        }

        // Spawned at the original's world pose. Its scale multiplies per axis with the spatula's,
        // so original (1,2,1) and spatula (0.5,0.5,0.5) give (0.5,1,0.5).
        _clonedColliders = Instantiate(_collidersToClone, _collidersToClone.transform.position,
            _collidersToClone.transform.rotation);
        TTrigger.Parent = _clonedColliders.transform;
        _clonedColliders.transform.localScale = Vector3.Scale(_collidersToClone.transform.localScale, transform.localScale);

        // We set the movable products to the cloned collider, as some products uses setParent with bones changing the parent if we use an object in the scene as parent instead of a Prefab
        foreach (IMovable movable in TTrigger.Movables)
        {
            var movableBackup = movable.PhysicsController.MovableBackup;
            // The backup is detached before reparenting and re-attached to the clone afterward, so
            // it tracks the new parent.
            movableBackup.Detach();
            movable.gameObject.SetParentWithBones(_clonedColliders.transform);
            movableBackup.Attach(_clonedColliders.transform);
        }

        // When used with the new colliders, set the layers and config
        _mbCollidersToClone.Init(true);
        _mbCollidersToClone.ChangeBackupLayer(LayerMask.NameToLayer("InContainer"),true);
        _mbCollidersToClone.SetLayer(LayerMask.NameToLayer("InContainer"), new int[0], true);
    }

    public IEnumerator WaitForEndMove(Action callback)
    {
        // Yielding to the end of the frame first means IsMoving is never read in the frame the
        // coroutine started.
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() => IsMoving == false);
        callback();
    }

    public IEnumerator WaitForStartMove(Action callback)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() => IsMoving == true);
        callback();
    }

    public void SetMovablesKinematic(Transform parent, bool value)
    {
        if (TTrigger == null)
        {
            return;
        }
        foreach (IMovable movable in TTrigger.Movables)
        {
            // Each movable is handled in its own try block, so one failure is logged and the rest
            // are still processed.
            try
            {
                movable.gameObject.SetParentWithBones(parent);
                movable.PhysicsController.MoveRigidbody.IsKinematicExtended(value);

                // Set the kinematic state on the joint correction script
                JointCorrections jointCorrections = movable.gameObject.GetComponent<JointCorrections>();
                if(jointCorrections != null)
                {
                    jointCorrections.SetKinematic(value);
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    #endregion

    #region Mothod BF_STRATEGY

    public bool IsToolWithProducts()
    {
        // True only when a trigger is assigned and holds at least one product.
        return TTrigger != null && TTrigger.Products.Any();
    }
    #endregion

    private void GetMovableBackup()
    {
        //We have no colliders, we don't execute this.
        if (_collidersToClone != null && _mbCollidersToClone == null)
        {
            // Looked up once, and only when a collider object to clone exists.
            _mbCollidersToClone = _collidersToClone.GetComponent<MovableBackup>();
        }
    }
}

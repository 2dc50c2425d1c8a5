/*
 * Decides which movable items belong to a container by watching the container's trigger colliders.
 * Items attach from two sources: Unity trigger-enter events, and a polling coroutine that queries
 * overlaps on the Ingredient layer. They detach on trigger exit and through a distance check in
 * the same coroutine. Attach and Detach keep three records in step: the movable's containsTriggers
 * list, the container's own record (MovableAttached and MovableDetached), and the MovableBackup's
 * parent. Awake fills Triggers and registers this trigger with its container, and the polling loop
 * in Start relies on both.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class ContainsTrigger : MonoBehaviour
{
    /// <summary>
    /// The polling loop waits this long after the attach pass and again after the detach pass, so
    /// each pass runs about once per second of real time.
    /// </summary>
    private const float TIME_BETWEEN_ADDITIONAL_CHECKING = 0.5f;
    /// <summary>
    /// Slack added beyond the two bounds extents before a movable counts as out of range, so items
    /// resting at the edge are not dropped.
    /// </summary>
    private const float ADDITIONAL_DISTANCE_TO_DETACH = 0.1f;
    private const string INGREDIENT_AREA_TRIGGER_LAYER_NAME = "IngredientAreaTrigger";
    private const string PREDICT_COLLISION_LAYER_NAME = "PredictCollision";
    private const string INGREDIENT_MASK_NAME = "Ingredient";

    public Collider[] Triggers { get; private set; }

    public Container Container;

    public Transform OverrideParent { get; set; }

    public bool IgnoreIsBelow;

    public bool AttachByOverlapWhenRigidbodySleeping;

    public bool DisableAttaching { get; set; }

    private int mask;

    /// <summary>
    /// Shared by every instance and reused by each overlap query instead of allocating; results are
    /// read straight after each fill, before the next query.
    /// </summary>
    private static readonly Collider[] collidersCache = new Collider[200];

    private List<int> ignoredLayers;

    /// <summary>
    /// Computed once in SetTriggers from world-space collider bounds, so it is not updated if the
    /// object later moves or scales.
    /// </summary>
    private Bounds worldTriggersBounds;

    private void Awake()
    {
        SetTriggers();

        if (Container == null)
        {
            // Falls back to a parent search when no container was assigned in the inspector.
            Container = GetComponentInParent<Container>();
        }

        if (Container != null)
        {
            // Registers back on the container so it can reach this trigger.
            Container.ContainsTrigger = this;
        }

        AssignLayersToIgnore();
    }

    /// <summary>
    /// worldTriggersBounds starts from the first trigger's bounds and encapsulates the rest.
    /// </summary>
    public void SetTriggers()
    {
        // Only trigger colliders on this same object count; solid colliders are ignored.
        Triggers = GetComponents<Collider>().Where(value => value.isTrigger).ToArray();
        // With no triggers, the bounds stay zero-sized, so the detach range comes only from the
        // movable's extents plus the slack.
        worldTriggersBounds = Triggers.Length > 0 ? Triggers[0].bounds : new Bounds();
        foreach (Collider triggersCollider in Triggers)
        {
            worldTriggersBounds.Encapsulate(triggersCollider.bounds);
        }
    }

    private IEnumerator Start()
    {
        // The mask is built here, before the first overlap query, and limits AttachByOverlap to
        // the Ingredient layer.
        mask = LayerMask.GetMask(INGREDIENT_MASK_NAME);
        var wait = new WaitForSecondsRealtime(TIME_BETWEEN_ADDITIONAL_CHECKING);

        while (true)
        {
            // Overlap attaching is skipped while the container itself is being moved, but the
            // detach pass below still runs.
            if (!Container.IsMoving)
            {
                // A sleeping rigidbody gets no new trigger events, so overlap polling runs then
                // only when AttachByOverlapWhenRigidbodySleeping or the context mode asks for it.
                if (!Container.PhysicsController.MoveRigidbody.IsSleeping() || AttachByOverlapWhenRigidbodySleeping || LanleTix.Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
                {
                    AttachByOverlap();
                }
            }

            yield return wait;

            DetachByDistance();
            yield return wait;
        }
    }

    private void OnDestroy()
    {
        // Clearing Container makes later Attach and Detach calls return early.
        Container = null;
    }

    private void DetachByDistance()
    {
        foreach (var movable in Container.MovablesRecursive)
        {
            if (IsMovableOutOfRange(movable))
            {
                Container.MovableDetached(movable);
            }
        }
    }

    /// <summary>
    /// Compares the distance from this object's pivot to the movable's pivot against the largest
    /// extent of each bounds plus the slack. Example: movable extents 0.2, trigger extents 0.3,
    /// slack 0.1 give a limit of 0.6, so a distance of 0.7 detaches the item.
    /// </summary>
    private bool IsMovableOutOfRange(IMovable movable)
    {
        var distanceBetweenTriggeredAndAttached =
            Vector3.Distance(transform.position, movable.gameObject.transform.position);
        var movableBoundsExtents = movable.LocalSpaceBounds.extents.MaxComponent();
        var triggerBoundsExtents = worldTriggersBounds.extents.MaxComponent();
        var combinedBoundsExtents = movableBoundsExtents + triggerBoundsExtents + ADDITIONAL_DISTANCE_TO_DETACH;

        return distanceBetweenTriggeredAndAttached > combinedBoundsExtents;
    }

    private void OnTriggerEnter(Collider other)
    {
        OnEnter(other);
    }

    public void AttachByOverlap()
    {
        foreach (var ownTrigger in Triggers)
        {
            // Each own trigger is queried separately, and the shared cache is overwritten on every
            // pass.
            int itemsNumber = PhysicsUtils.OverlapCollider(ownTrigger, collidersCache, mask, QueryTriggerInteraction.Collide);

            for (int i = 0; i < itemsNumber; i++)
            {
                var other = collidersCache[i];
                
                // Only other trigger colliders pass, and mesh colliders and this component's own
                // triggers are skipped, so the poll feeds OnEnter the same kind of collider a
                // trigger event would.
                if (other.isTrigger && !(other is MeshCollider) && !Triggers.Contains(other))
                {
                    OnEnter(other);
                }
            }
        }
    }

    void OnEnter(Collider otherCollider)
    {
        // Nothing attaches while attaching is disabled, the collider is on an ignored layer or not
        // a trigger, or the container is moving.
        if (!DisableAttaching && IsTriggerWithCorrectLayer(otherCollider) && !Container.IsMoving)
        {
            var movablePhysics = MovableBackup.TryGetComponent<MovablePhysics>(otherCollider.gameObject, true);

            // Items that cannot be attached, items being moved, and items already holding this
            // trigger are left alone.
            if (movablePhysics != null && !movablePhysics.CannotBeAtached
                                       && !movablePhysics.Movable.IsMoving
                                       && !movablePhysics.containsTriggers.Contains(this))
            {
                var movableBackup = movablePhysics.MovableBackup;
                if(movableBackup != null)
                {
                    Attach(movablePhysics, movableBackup, otherCollider);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        OnExit(other);
    }

    /// <summary>
    /// Detaches only when this trigger is recorded on the item and its backup is attached to this
    /// trigger's parent; otherwise the item runs its own CheckDetach one frame later.
    /// </summary>
    void OnExit(Collider other)
    {
        if (IsTriggerWithCorrectLayer(other))
        {
            var movablePhysics = MovableBackup.TryGetComponent<MovablePhysics>(other.gameObject, true);

            if (movablePhysics != null)
            {
                if (movablePhysics.containsTriggers.Contains(this) && movablePhysics.MovableBackup.IsAttached(transform.parent))
                {
                    var movableBackup = movablePhysics.MovableBackup;
                    if (movableBackup != null)
                    {
                        Detach(movablePhysics, movableBackup, other);
                    }
                }
                else
                {
                    Game.Coroutines.StartWaitForNextFrame(movablePhysics.CheckDetach);
                }
            }
        }
    }

    private bool IsTriggerWithCorrectLayer(Collider other)
    {
        if (other.IsNull())
        {
            return false;
        }

        // Rebuilds the ignore list if a trigger event arrives before Awake has filled it.
        if (ignoredLayers.IsNull())
        {
            AssignLayersToIgnore();
        }

        return other.isTrigger && !ignoredLayers.Contains(other.gameObject.layer);
    }

    private void AssignLayersToIgnore()
    {
        ignoredLayers = new List<int>
        {
            LayerMask.NameToLayer(INGREDIENT_AREA_TRIGGER_LAYER_NAME),
            LayerMask.NameToLayer(PREDICT_COLLISION_LAYER_NAME)
        };
    }

    /// <summary>
    /// isCorrectParent means a real attach: the backup accepts this trigger's parent, the item is
    /// not a container, and it has no parent yet. isPredictContainer means the item already names
    /// this trigger's container as its own. Either case can still be refused if the item lies below
    /// the container along its absolute up axis, unless IgnoreIsBelow is set.
    /// </summary>
    public void Attach(MovablePhysics movablePhysics, MovableBackup movableBackup, Collider collider = null)
    {
        if (Container == null || !Container.CanContainMovables)
            return;

        var isMovableBelow = movablePhysics.transform.IsBelow(Container.transform, Container.transform.up.Abs());

        var isCorrectParent = movableBackup.CanBeAttached(transform.parent)
                              && !(movablePhysics.Movable is Container) && movableBackup.parent == null;

        var isPredictContainer = movablePhysics.ContainsTriggerContainer != null &&
                                 movablePhysics.ContainsTriggerContainer.ContainsTrigger == this;

        // A container never contains itself, and a product held by a skewer stays with the skewer.
        if (movablePhysics.Movable.Equals(Container) || IsSkewerBlocking(movablePhysics))
        {
            return;
        }
            
        if (!(isCorrectParent || isPredictContainer) || (isMovableBelow && !IgnoreIsBelow))
        {
            return;
        }

        if (isCorrectParent && !isPredictContainer)
        {
            // A real attach first detaches the item from every other contains trigger; ToList
            // copies the list because Detach removes entries from it.
            foreach (var trigger in movablePhysics.containsTriggers
                         .Where(v => v != this)
                         .ToList())
            {
                trigger.Detach(movablePhysics, movableBackup);
            }
        }

        if (!movablePhysics.containsTriggers.Contains(this))
        {
            movablePhysics.containsTriggers.Add(this);
        }

        if (isCorrectParent && !isPredictContainer)
        {
            // When the container refuses the item, the trigger is taken back off its list so the
            // records stay consistent.
            if (Container.MovableAttached(movablePhysics.Movable))
            {
                // Reparenting the transform and the backup happens here only when an override
                // parent is set.
                if (OverrideParent != null)
                {
                    movableBackup.transform.SetParent(OverrideParent);
                    movableBackup.Attach(OverrideParent);
                    if (movablePhysics.Movable is ProductPart product)
                    {
                        SetParent(product, OverrideParent);
                    }
                }
            }
            else
            {
                movablePhysics.containsTriggers.Remove(this);
            }
        }

        // Called on every path that reaches this point, including a refused attach, and with a
        // null collider when the overlap path did not pass one.
        movablePhysics.ColliderContainsAttached(collider, this);
    }

    public void Detach(MovablePhysics movablePhysics, MovableBackup movableBackup, Collider collider = null)
    {
        // Items tied to the container that spawned them are never detached here.
        if (Container != null && !movablePhysics.ShouldBeTiedToSpawningContainer)
        {
            // This trigger leaves the item's list only when ColliderContainsDetached returns true.
            if (movablePhysics.ColliderContainsDetached(collider, this))
            {
                movablePhysics.containsTriggers.Remove(this);
            }

            // The item is released only if no other trigger of the same container still holds it
            // and the container accepts the detach; the backup, the transform parent and any
            // product bones are then cleared together.
            if (!movablePhysics.IsContainerInContainsTriggers(Container) && Container.MovableDetached(movablePhysics.Movable))
            {
                movableBackup.Detach();
                movablePhysics.transform.parent = null;
                if (movablePhysics.Movable is ProductPart product)
                {
                    SetParent(product, null);
                }
                movablePhysics.ColliderContainsDetached(null, this);
            }

            // If the item is still flagged as moving but is not the one the action manager is
            // currently moving, its layer is restored and the flag cleared.
            if (movablePhysics.Movable.IsMoving && !ActionsManager.Me.IsCurrentMovable(movablePhysics.Movable))
            {
                movableBackup.RevertLayer();
                movablePhysics.Movable.IsMoving = false;
            }
        }
    }

    private bool IsSkewerBlocking(MovablePhysics movablePhysics)
    {
        var product = movablePhysics.GetComponent<ProductPart>();
        return product != null && product.OwnerSkewer != null;
    }

    /// <summary>
    /// Product bones are parented separately from the product. Each bone's failure is logged with
    /// product and trigger paths, and the loop continues with the next bone.
    /// </summary>
    private void SetParent(ProductPart product, Transform parent)
    {
        var jointCorrections = product.JointCorrection;

        if (jointCorrections.IsNull())
        {
            return;
        }

        foreach (var bone in jointCorrections.Bones)
        {
            if (bone.IsNull())
            {
                continue;
            }

            try
            {
                bone.transform.SetParent(parent);
            }
            catch (System.Exception ex)
            {
                Debug.LogErrorFormat("Product name: {0} - Product id: {1} - Path: {2} - ContainsTrigger: {3}",
                    product.name, product.ID, product.gameObject.GetGameObjectPath(), gameObject.GetGameObjectPath());
                Debug.LogException(ex);
            }
        }
    }
}

/*
 * Captures movables that enter a tool's trigger: it parents them, together with their bones, under
 * Parent and sets the tool as their AttachedMovable. It releases them through a delayed Detach
 * coroutine started on trigger exit, a distance check every half second of real time, Update once
 * no collider remains recorded, and RemoveCapturedItem. attachedColliders records which item
 * colliders are inside, and an item is released only when none of its colliders remains recorded.
 * Trigger events are ignored until one frame after Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class ToolTrigger : MonoBehaviour
{
    const float TimeBetweenAdditionalChecking = 0.5f;
    const float AdditionalDistanceToDetach = 0.1f;
    /// <summary>
    /// Colliders on this layer index are ignored on both enter and exit.
    /// </summary>
    const int IngredientAreaTriggerLayer = 19;

    public MovableTool Tool;
    public Transform Parent;
    public List<IMovable> Movables { get; set; }
    public IEnumerable<ProductPart> Products => Movables.OfType<ProductPart>();
    /// <summary>
    /// Set in the inspector and measured from this transform's position, both for the range check
    /// and for the gizmo.
    /// </summary>
    public Bounds Bounds;
    public List<Collider> attachedColliders = new List<Collider>();
    bool isInitizlized;
    Coroutine checkMovablesByDistanceCoroutine;
    Coroutine _detachCoroutine;
    Collider _detachCollider;


    private void Awake()
    {
        Movables = new List<IMovable>();
        isInitizlized = false;
        // Trigger events during the first frame are ignored until this callback runs.
        Game.Coroutines.StartWaitForNextFrame(() => isInitizlized = true);
    }

    private void OnEnable()
    {
        // Each enable restarts the distance loop, so at most one copy runs.
        if (checkMovablesByDistanceCoroutine != null)
        {
            StopCoroutine(checkMovablesByDistanceCoroutine);
        }

        checkMovablesByDistanceCoroutine = StartCoroutine(CheckMovablesByDistance());
    }

    private IEnumerator CheckMovablesByDistance()
    {
        while (true)
        {
            DetachByDistance();
            yield return new WaitForSecondsRealtime(TimeBetweenAdditionalChecking);
        }
    }

    /// <summary>
    /// For an item out of range, a Detach is started for each of its trigger colliders. Only one
    /// handle is kept, so each start stops the one before it and the last collider's Detach is the
    /// one that continues.
    /// </summary>
    private void DetachByDistance()
    {
        foreach (var movable in Movables.Where(movable => movable.IsNotNull()))
        {
            foreach (var col in movable.PhysicsController.colliders.Where(
                            collider => collider.IsNotNull() && collider.isTrigger))
            {
                if (IsMovableOutOfRange(movable))
                {
                    if (_detachCoroutine != null)
                    {
                        StopCoroutine(_detachCoroutine);
                    }
                    _detachCoroutine = StartCoroutine(Detach(col));
                }
            }
        }
    }

    /// <summary>
    /// Uses the same rule as the container check: pivot distance against the largest extents plus
    /// 0.1, e.g. 0.25 + 0.3 + 0.1 = 0.65.
    /// </summary>
    private bool IsMovableOutOfRange(IMovable movable)
    {
        var distanceBetweenTriggeredAndAttached =
            Vector3.Distance(transform.position, movable.gameObject.transform.position);
        var triggerBoundsExtents = Bounds.extents.MaxComponent();
        var movableBoundsExtents = movable.LocalSpaceBounds.extents.MaxComponent();
        var combinedBoundsExtents = movableBoundsExtents + triggerBoundsExtents + AdditionalDistanceToDetach;

        return distanceBetweenTriggeredAndAttached > combinedBoundsExtents;
    }

    private void Update()
    {
        // Runs every frame; once no collider is recorded, every captured item is released, and
        // each failure is logged without stopping the loop.
        if (!attachedColliders.Any())
        {
            foreach (var attachedMovable in Movables)
            {
                try
                {
                    attachedMovable.PhysicsController.MovableBackup.Detach();
                    attachedMovable.gameObject.SetParentWithBones(null);
                    attachedMovable.AttachedMovable = null;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                }
            }

            Movables.Clear();

        }


    }

    private void OnTriggerEnter(Collider other)
    {
        if (Tool == null)
        {
            return;
        }

        if (!isInitizlized)
        {
            return;
        }

        // Accepts only trigger colliders of items that are not being moved and that come from an
        // acceptable spawn point.
        if (other.isTrigger && other.gameObject.layer != IngredientAreaTriggerLayer)
        {
            var movable = MovableBackup.TryGetComponent<MovablePhysics>(other.gameObject, true);

            if (movable != null && !movable.Movable.IsMoving && IsCorrectSpawnPoint(movable.Movable))
            {
                var product = other.gameObject.GetComponent<ProductPart>();
                if (product != null)
                {
                    if (product.OwnerSkewer != null)
                    {
                        return;
                    }
                }

                // Colliders are recorded even when the item is already captured, so an item with
                // several colliders counts each one.
                if (!attachedColliders.Contains(other))
                    attachedColliders.Add(other);

                // An item is captured once, and only if it has a backup.
                if (!Movables.Contains(movable.Movable) && (movable.MovableBackup != null))
                {
                    Movables.Add(movable.Movable);
                    movable.Movable.AttachedMovable = Tool;
                    movable.Movable.gameObject.SetParentWithBones(Parent);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {

        // The previous coroutine is stopped only when it was started for this same collider;
        // otherwise its handle is replaced.
        if (_detachCoroutine != null && _detachCollider == other)
        {
            StopCoroutine(_detachCoroutine);
        }
        _detachCollider = other;
        _detachCoroutine = StartCoroutine(Detach(other));
    }

    /// <summary>
    /// Removes the exiting collider, then keeps the item while any of its other colliders is still
    /// recorded. It checks again after three end-of-frame waits, so a quick re-entry cancels the
    /// release. Nothing is released while the tool itself is moving.
    /// </summary>
    private IEnumerator Detach(Collider other)
    {
        if (Tool == null)
        {
            yield break;
        }
        if (!isInitizlized)
        {
            yield break;
        }
        if (other.isTrigger && other.gameObject.layer != IngredientAreaTriggerLayer)
        {
            if (Tool.IsMoving)
            {
                yield break;
            }

            var movable = MovableBackup.TryGetComponent<MovablePhysics>(other.gameObject, true);
            if (movable != null && Movables.Contains(movable.Movable) && (movable.MovableBackup != null))
            {
                attachedColliders.Remove(other);
                foreach (var collider in movable.colliders)
                {
                    if (attachedColliders.Contains(collider))
                        yield break;
                }
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                foreach (var collider in movable.colliders)
                {
                    if (attachedColliders.Contains(collider))
                        yield break;
                }

                // Release undoes the capture, and the tool's main spawn point is told it no longer
                // holds a movable.
                Movables.Remove(movable.Movable);
                movable.Movable.AttachedMovable = null;
                movable.Movable.gameObject.SetParentWithBones(null);
                if (Tool != null)
                {
                    Tool.MainSpawnPoint.UnregisterMovable();
                }

            }
        }
    }

    /// <summary>
    /// Walks backwards so removing entries does not skip any, then clears the collider records so
    /// Update finds nothing left.
    /// </summary>
    public void RemoveCapturedItem()
    {
        for (int i = Movables.Count - 1; i >= 0; i--)
        {
            Movables[i].AttachedMovable = null;
            Movables[i].gameObject.SetParentWithBones(null);
            Movables.Remove(Movables[i]);
        }

        if (Tool != null)
        {
            Tool.MainSpawnPoint.UnregisterMovable();
        }

        attachedColliders.Clear();
    }

    /// <summary>
    /// Table items are always allowed and items from a hand or tongs never are. Items from another
    /// spawn point are allowed only when it is one of the tool's own spawnPoints, and items with no
    /// spawn point are allowed.
    /// </summary>
    private bool IsCorrectSpawnPoint(IMovable m)
    {
        if (m.OwnerSpawnPoint is TableSpawnPoint)
        {
            return true;
        }

        if (m.OwnerSpawnPoint is PlayerHandSpawnPoint || m.OwnerSpawnPoint is TongsSpawnPoint)
        {
            return false;
        }

        if (m.OwnerSpawnPoint != null)
        {
            foreach (var sp in Tool.spawnPoints)
            {
                if (m.OwnerSpawnPoint == sp)
                {
                    return true;
                }
            }

            return false;
        }

        return true;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + Bounds.center, Bounds.size);
    }
}

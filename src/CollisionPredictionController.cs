/*
 * Predicts whether an object would collide if placed at a given point, using trigger colliders on
 * a Rigidbody. CheckCollisions moves the controller to the point and switches its colliders on.
 * Trigger callbacks then set IsCollision for any non-trigger collider that does not belong to the
 * movable using this controller. SetActive(false) switches the colliders off, clears the flag and
 * snaps the controller back to its parent.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class CollisionPredictionController : MonoBehaviour
{
    public bool IsCollision { get; protected set; }
    private List<Collider> predictionColliders = new List<Collider>();
    public List<Collider> PredictionColliders
    {
        get
        {
            return predictionColliders;
        }
    }
    public Vector3 AdditionalPosition = Vector3.zero;
    public Vector3 AdditionalRotation = Vector3.zero;

    /// <summary>
    /// Starts with its colliders disabled, so it reports nothing until CheckCollisions runs.
    /// </summary>
    protected virtual void Awake()
    {
        CollectColliders();
        SetActive(false);
    }

    public void CollectColliders()
    {
        GetComponentsInChildren<Collider>(predictionColliders);
    }
    public void CheckCollisions(IMovable movable, Transform point)
    {
        SetActive(true);
        // The offset is rotated by the player's look rotation, while the extra rotation is applied
        // in the point's local frame.
        transform.position = point.position + Player.Me.LookRotation * AdditionalPosition;
        transform.rotation = point.rotation * Quaternion.Euler(AdditionalRotation);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (CanDetectCollsion(other)) IsCollision = true;
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        if (CanDetectCollsion(other)) IsCollision = true;
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        // This clears the flag even if another collider still overlaps. OnTriggerStay sets it
        // again on the next physics step for any that remain.
        if (CanDetectCollsion(other)) IsCollision = false;
    }

    public void SetActive(bool value)
    {
        // Deactivating resets the flag and the local pose, so the next activation starts from a
        // clean state.
        if (value == false)
        {
            IsCollision = false;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        // Destroyed colliders are removed in place. The index steps back after each removal so
        // that no entry is skipped.
        for (int i = 0; i < predictionColliders.Count; i++)
        {
            if (predictionColliders[i] == null)
            {
                predictionColliders.RemoveAt(i);
                i--;
            }
        }

        if (predictionColliders != null && predictionColliders.Any())
            predictionColliders.ForEach(collider => collider.enabled = value);
    }



    protected virtual bool CanDetectCollsion(Collider other)
    {
        if (other.isTrigger) return false;
		IMovable movable = GetProperMovable(other.transform);
        // Non-trigger colliders with no movable anywhere above them always count as a collision.
        if (movable == null) return true;
        var cpController = movable.PhysicsController.CPController;
		// Colliders belonging to a movable whose physics controller uses this same prediction
		// controller are ignored, so the object never collides with itself.
		return cpController != null ? cpController.Equals(this) == false : true;
    }

    //Method recursively searches for proper movable in hierarchy upwards
    IMovable GetProperMovable(Transform transform)
    {
        if (transform == null)
        {
            return null;
        }
        // Walks up the parent chain and returns the nearest IMovable, or null at the root.
        IMovable movable = transform.GetComponent<IMovable>();
        return movable ?? GetProperMovable(transform.parent);
    }
}

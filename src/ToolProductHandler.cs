/*
 * Lets a tool grab a product part on contact. The component must sit on or under a MovableTool and
 * removes itself otherwise. When pickups are enabled and nothing is held, a trigger or collision
 * looks up a ProductPart. If that part's move rigidbody has a Joint, the rigidbody is made
 * kinematic, its NullParentWhenInHand objects are reparented to the tool's spawn point, and their
 * rigidbodies become kinematic.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class ToolProductHandler : MonoBehaviour
{
    private MovableTool _tool = null;
    [field: SerializeField] public ProductPart CurrentProductPart { get; private set; }

    public bool CanCollisionEnter { get; set; }

    private void Awake()
    {
        _tool = GetComponent<MovableTool>();

        if (_tool == null)
        {
            _tool = GetComponentInParent<MovableTool>();
        }

        if (_tool != null)
        {
            // Pickups start disabled until CanCollisionEnter is set from outside.
            CanCollisionEnter = false;
        }
        else
        {
            Destroy(this);
        }
    }

    private void CheckCollision(GameObject colGameObject)
    {
        if (CurrentProductPart != null || !CanCollisionEnter)
        {
            return;
        }
        // The part is stored before it is validated, so each failure path below has to Clear it
        // again.
        CurrentProductPart = MovableBackup.TryGetComponent<ProductPart>(colGameObject);
        Rigidbody moveRigidbody = null;
        Joint joint = null;

        if (CurrentProductPart != null)
        {
            moveRigidbody = CurrentProductPart.PhysicsController.MoveRigidbody;
            joint = MovableBackup.TryGetComponent<Joint>(moveRigidbody.gameObject);
        }
        // A part without a move rigidbody, or whose rigidbody has no Joint, is not held.
        if (moveRigidbody == null)
        {
            Clear();
            return;
        }

        if(joint == null)
        {
            Clear();
            return;
        }

        moveRigidbody.isKinematic = true;
        CurrentProductPart.NullParentWhenInHand.ForEach(value => value.transform.SetParent(_tool.MainSpawnPoint.transform));
        SetKinematicInAllProductBones(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        CheckCollision(other.gameObject);
    }

    private void OnCollisionEnter(Collision collision)
    {
        CheckCollision(collision.gameObject);
    }

    /// <summary>
    /// Waits 0.25 s, makes the held bones kinematic again, and then disables further pickups.
    /// </summary>
    private IEnumerator SetKinematicAfterTime()
    {
        yield return new WaitForSeconds(0.25f);
        SetKinematicInAllProductBones(true);
        CanCollisionEnter = false;
    }

    public List<Rigidbody> SetKinematicInAllProductBones(bool kinematicValue)
    {
        if (CurrentProductPart == null)
        {
            return null;
        }

        // Only objects that have a Rigidbody are included. The method returns the affected
        // rigidbodies, or null when no part is held.
        var bones = CurrentProductPart.NullParentWhenInHand
                     .Where(value => value.GetComponent<Rigidbody>() != null)
                     .Select(value => value.GetComponent<Rigidbody>()).ToList();

        bones.ForEach(value => value.isKinematic = kinematicValue);
        return bones;
    }

    public void Clear()
    {
        CurrentProductPart = null;
    }
}

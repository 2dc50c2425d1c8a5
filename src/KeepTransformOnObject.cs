/*
 * Makes a rigidbody follow a target transform plus an offset through physics rather than by
 * parenting. Start picks the rigidbody, preferring a child MovablePhysics, then a child
 * MovableLidPhysics, then its own. Each FixedUpdate sets the body's velocity toward the target and
 * copies the target's rotation. SetTarget must be called before the first FixedUpdate.
 */
using UnityEngine;

public class KeepTransformOnObject : MonoBehaviour
{
    [SerializeField]
    private float velocityMultiplier = 0.1f;

    public Transform Target
    {
        get;
        private set;
    }

    public Vector3 AdditionalOffset
    {
        get;
        private set;
    }

    private Rigidbody Rigidbody
    {
        get;
        set;
    }

    public void SetTarget(Transform target)
    {
        Target = (target);
    }

    public void SetAdditionalOffset(Vector3 offset)
    {
        AdditionalOffset = (offset);
    }

    private void Start()
    {
        MovablePhysics movablePhysics = GetComponentInChildren<MovablePhysics>();
        MovableLidPhysics movableLidPhysics = GetComponentInChildren<MovableLidPhysics>();
        
        if(movablePhysics != null)
        {
            Rigidbody = movablePhysics.MoveRigidbody;
        }
        else
        if(movableLidPhysics != null)
        {
            Rigidbody = movableLidPhysics.MoveRigidbody;
        }
        else
        {
            Rigidbody = GetComponent<Rigidbody>();
        }
    }

    private void FixedUpdate()
    {
        // The velocity that would close the gap in one physics step, e.g. 0.5 units at 0.02 s
        // gives 25 units per second.
        var velocity = (Target.transform.position + AdditionalOffset - Rigidbody.position) / Time.deltaTime;
        // VelocityChange with the current velocity subtracted sets the velocity to the scaled
        // value outright, 2.5 units per second in that example.
        Rigidbody.AddForce(velocity * velocityMultiplier - Rigidbody.velocity, ForceMode.VelocityChange);
        Rigidbody.MoveRotation(Target.rotation);
    }
}

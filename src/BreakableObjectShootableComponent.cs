/*
 * When the object is shot and its MovablePhysics allows breaking, it plays the base hit effects,
 * lets an InfiniteProduct on the physics object react to the hit, and breaks the object with its
 * collision sound. It then pushes the fractured pieces away from the impact. Start fills any
 * reference left empty in the inspector from the same GameObject.
 */
using UnityEngine;

public class BreakableObjectShootableComponent : ShootableComponent
{
    [SerializeField]
    private float hitForce = 500f;
    [SerializeField]
    private float explosionRadius = 1f;

    [SerializeField]
    private ICollisionSoundable collisionSoundableObject;
    [SerializeField]
    private MovablePhysics movablePhysics;

    private void Start()
    {
        if (movablePhysics == null)
        {
            movablePhysics = GetComponent<MovablePhysics>();
        }

        if (collisionSoundableObject == null)
        {
            collisionSoundableObject = GetComponent<ICollisionSoundable>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);

        if (movablePhysics == null)
        {
            return;
        }

        if (!movablePhysics.CanBreak)
        {
            return;
        }

        InfiniteProduct infiniteProduct = movablePhysics.GetComponent<InfiniteProduct>();
        if (infiniteProduct != null)
        {
            infiniteProduct.ProcessCollision(hitPoint.point, hitPoint.normal);
        }
        
        // The list is taken before Break runs, and GetComponentsInChildren with no argument
        // returns only active children.
        Rigidbody[] rigidbodiesToHitWithForce = movablePhysics.FracturedObject.GetComponentsInChildren<Rigidbody>();
        movablePhysics.Break(collisionSoundableObject.GetCollisionSoundName);

        foreach (Rigidbody rigidbody in rigidbodiesToHitWithForce)
        {
            // Bodies farther than explosionRadius from the hit point get no force.
            rigidbody.AddExplosionForce(hitForce, hitPoint.point, explosionRadius);
        }
    }
}

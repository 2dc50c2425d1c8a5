/*
 * A shot unregisters whatever movable the spawn point holds. For a mop grabber hand or a bake
 * tray, it also makes the body dynamic and blasts it away from the hit; other movables are only
 * unregistered.
 */
using UnityEngine;

public class SpawnPointShootableComponent : ShootableComponent
{
    [SerializeField]
    private SpawnPoint spawnPoint;

    private void Start()
    {
        if (spawnPoint == null)
        {
            spawnPoint = GetComponent<SpawnPoint>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);

        IMovable movable = spawnPoint.UnregisterMovable();

        MopGrabberHand mopGrabberHand = movable as MopGrabberHand;
        if (mopGrabberHand != null)
        {
            mopGrabberHand.mop.rb.isKinematic = false;
            // Applies a force of 5000 within 5 units of the hit, to both the hand and its mop.
            mopGrabberHand.rb.AddExplosionForce(5000f, hitPoint.point, 5f, 0f);
            mopGrabberHand.mop.rb.AddExplosionForce(5000f, hitPoint.point, 5f, 0f);
            return;
        }

        BakeTrayContainer bakeTray = movable as BakeTrayContainer;
        if (bakeTray != null)
        {
            bakeTray.GetComponent<MovablePhysics>().MoveRigidbody.isKinematic = false;
            Debug.Log(bakeTray.GetComponent<MovablePhysics>().MoveRigidbody);
            bakeTray.GetComponent<MovablePhysics>().MoveRigidbody.AddExplosionForce(5000f, hitPoint.point, 5f, 0f);
        }
    }
}

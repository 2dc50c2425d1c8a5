/*
 * Turns a thrown movable into a gravity-free projectile until it is picked up or hits something
 * other than itself or a cardboard object. If it hits a player who is not holding it, it adds the
 * time penalty set by Initialize once and stops. It cracks the movable where possible, then
 * removes this script, whose OnDestroy turns gravity back on and drops the OnPicked subscription.
 */
using UnityEngine;
using Shelter;
using CS.Gallarix;

public class SuperhotCardboardThrownMovable : MonoBehaviour
{
    private IMovable movable;
    private float playerHitPenalty;
    bool penaltyApplied;

    private void Awake()
    {
        movable = GetComponent<IMovable>();

        if (movable is null)
        {
            // Without an IMovable, the script removes itself, and OnDestroy then returns early.
            Destroy(this);
            return;
        }
        else
        {
            SetupCreatedMovableForThrowing(movable);
        }

        movable.OnPicked += SelfDestroy;
    }

    private void SelfDestroy()
    {
        Destroy(this);
    }

    private void OnDestroy()
    {
        if (movable is null)
        {
            return;
        }

        movable.PhysicsController.MoveRigidbody.useGravity = true;
        movable.OnPicked -= SelfDestroy;
    }

    public void Initialize(float penalty)
    {
        playerHitPenalty = penalty;
    }

    private void TryCrackOnCollision(Rigidbody colidedRigidbody, bool colliderWasTrigger)
    {
        if (colidedRigidbody != null && colidedRigidbody != movable.PhysicsController.MoveRigidbody)
        {
            // Hits on objects with CardboardBehaviour are ignored, and the projectile keeps
            // flying.
            bool isNotSuperhotThrownObject = colidedRigidbody?.GetComponent<CardboardBehaviour>() == null;
            if (isNotSuperhotThrownObject)
            {
                Player player = colidedRigidbody?.GetComponent<Player>();
                if (player != null)
                {
                    // Destroy is deferred until after the current frame's update, so another
                    // collision can still arrive in the same frame. This flag keeps the penalty to
                    // one.
                    if(!penaltyApplied)
                    {
                        if (player.ActiveMovable == null || (player.ActiveMovable != null && player.ActiveMovable != movable))
                        {
                            penaltyApplied = true;
                            LeaderboardsManager.Me.AddTime(playerHitPenalty, false);
                            movable.PhysicsController.MoveRigidbody.velocity = Vector3.zero;
                        }
                    }
                }

                // Cracks on any solid contact, or on a trigger only when the trigger belongs to
                // the player.
                if(colliderWasTrigger is false || (colliderWasTrigger && player != null))
                {
                    CS.ProductPartCrackController productPartCrackController = movable.gameObject.GetComponent<CS.ProductPartCrackController>();
                    if (productPartCrackController != null)
                    {
                        productPartCrackController.TryCrack();
                    }
                }

                SelfDestroy();
            }
        }
    }

    private void SetupCreatedMovableForThrowing(IMovable toSetup)
    {
        toSetup.PhysicsController.MoveRigidbody.useGravity = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        TryCrackOnCollision(collision.rigidbody, collision.collider.isTrigger);
    }

    private void OnTriggerEnter(Collider other)
    {
        TryCrackOnCollision(other.attachedRigidbody, other.isTrigger);
    }
}

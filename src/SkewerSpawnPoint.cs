/*
 * A grill slot that accepts only GrillSkewer movables whose largest attached product side is
 * within maxSizeOfProductPart. A registered skewer is turned to the slot's rotation and held
 * kinematic. It spins on every physics step while the owning grill's heat is above zero. The
 * slot's collider is enabled only while the player holds a skewer. Clicks are ignored while
 * something other than the held movable overlaps the slot.
 */
using UnityEngine;
using System.Linq;
using LanleTix;

public class SkewerSpawnPoint : SpawnPoint
{
    [SerializeField]
    private float maxSizeOfProductPart = 0.4f;

    [SerializeField]
    private Collider colliderToDisableIfNotHoldingSkewer;

    [SerializeField]
    private GrillSpawnPointCollisionDetector collisionDetector;

    [SerializeField]
    private GrillHeater ownerGrillHater;

    [SerializeField]
    private Vector3 rotateVector;

    private Rigidbody skewerRB = null;

    public bool CanInteractWithHeldMovable()
    {
        // Allowed when nothing overlaps the slot, when the hands are empty, or when the overlap
        // belongs to the held movable itself.
        return !collisionDetector.CollidingObjects.Any() || Player.Me.ActiveMovable == null || collisionDetector.IsRegisteredColliderContainsInObject(Player.Me.ActiveMovable.gameObject);
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        GrillSkewer skewer = toRegister.gameObject.GetComponent<GrillSkewer>();

        // Rejections return silently, so the base registration never runs and nothing is attached.
        if (skewer == null) { return; }

        if (skewer.GetBiggestAttachedProductSideValue() > maxSizeOfProductPart) { return; }

        // Cached so UnregisterMovable and FixedUpdate act on the same rigidbody.
        skewerRB = skewer.GetComponentInChildren<Rigidbody>();

        skewer.transform.rotation = transform.rotation;

        // Kinematic is set a frame later. FixedUpdate also re-forces it on every step while a
        // skewer is registered.
        Game.Coroutines.StartWaitForNextFrame(() => { skewerRB.isKinematic = true; });

        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
    }

    public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
    {
        // Non-skewers return null, and the cached rigidbody stays unchanged.
        if (what.gameObject.GetComponent<GrillSkewer>() == null) { return null; }

        skewerRB.isKinematic = false;
        skewerRB = null;

        return base.UnregisterMovable(what, stayInHand);
    }

    public override void OnLeftClick()
    {
        if (CanInteractWithHeldMovable()) { base.OnLeftClick(); }
    }

    public override void Update()
    {
        // Holding anything other than a GrillSkewer, or nothing at all, disables this collider.
        if (!colliderToDisableIfNotHoldingSkewer.IsNull()) colliderToDisableIfNotHoldingSkewer.enabled = Player.Me.ActiveMovable is GrillSkewer;
    }

    protected virtual void FixedUpdate()
    {
        if (skewerRB != null)
        {
            if (!skewerRB.isKinematic)
            {
                skewerRB.isKinematic = true;
            }

            if (ownerGrillHater.Heat > 0f)
            {
                // Rotation advances by rotateVector degrees per second. For example, (0, 90, 0)
                // turns the skewer a quarter turn around Y each second, since Time.deltaTime
                // inside FixedUpdate is the fixed step.
                skewerRB.MoveRotation(Quaternion.Euler(skewerRB.rotation.eulerAngles + rotateVector * Time.deltaTime));
            }
        }
    }
}

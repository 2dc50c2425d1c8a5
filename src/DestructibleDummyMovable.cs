/*
 * DummyMovable that owns a serialized list of destructible components, gives them runtime IDs on
 * Awake and keeps those IDs across save and load. The nested save class records the IDs in list
 * order. After the base load, it writes them back by index onto the loaded object's list. A thrown
 * collision is passed to each DestructibleBase in the list instead of raising the base
 * throw-collision event.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class DestructibleDummyMovable : DummyMovable
{
    [SerializeField]
    private List<DestructibleComponent> destructibleComponents;

    public override void Awake()
    {
        base.Awake();
        // Runs after base.Awake, so the object is already registered for saving; IDs restored on
        // load later overwrite these.
        foreach (var destructibleComponent in destructibleComponents)
        {
            destructibleComponent.RuntimeAssignUniqueID();
        }
    }

    public override MovableSave SaveMovable()
    {
        // Returns a save whatever the values of enabled and SaveIsBlocked, unlike the base
        // SaveMovable.
        return new DestructibleDummyMovableSave().Set(this);
    }

    private class DestructibleDummyMovableSave : DummySave
    {
        public List<int> destructibleComponentsIDs = new List<int>(); 

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            // A movable of another type leaves the ID list empty while the base fields are still
            // set.
            var destructibleDummyMovable = movable as DestructibleDummyMovable;
            if(destructibleDummyMovable != null)
            {
                foreach (var destructibleComponent in destructibleDummyMovable.destructibleComponents)
                {
                    destructibleComponentsIDs.Add(destructibleComponent.ID);
                }
            }
            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            var destructibleDummyMovable = base.AfterLoadMovable() as DestructibleDummyMovable;

            if(destructibleDummyMovable != null)
            {
                // Only indices present in both lists are paired. Three saved IDs and two
                // components restore the first two IDs and drop the third. With more components
                // than IDs, the extra components keep their Awake IDs.
                int loopCount = Mathf.Min(destructibleComponentsIDs.Count, destructibleDummyMovable.destructibleComponents.Count);
                for(int i = 0; i < loopCount; i++)
                {
                    destructibleDummyMovable.destructibleComponents[i].ID = destructibleComponentsIDs[i];
                }
            }  
            return destructibleDummyMovable;
        }
    }

    public override void OnThrowCollision(Collision collision)
    {
        foreach (var destructibleComponent in destructibleComponents)
        {
            var destructibleBase = destructibleComponent as DestructibleBase;
            if(destructibleBase != null)
            {
                // Each DestructibleBase gets the rigidbody from PhysicsController, which may add a
                // MovablePhysics on first use, together with the collision's relative velocity.
                // Other component types in the list are skipped.
                destructibleBase.CollisionEnter(PhysicsController.MoveRigidbody, collision.relativeVelocity);
            }
        }
    }
}

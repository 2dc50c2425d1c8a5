/*
 * Runtime-made spawn point that holds one movable where it lies. CreateHolderSpawnPoint builds a
 * GameObject at the movable's rigidbody pose, optionally reparents and registers the movable,
 * limits acceptance to that movable's destination and unique id, and can build or adopt a
 * clickable collider. The holder removes itself once emptied, unless its destination is UniqueID,
 * or five seconds after its movable belongs to another spawn point.
 */
using UnityEngine;

public class HolderSpawnPoint : SpawnPoint {
    public override void Awake()
    {
        // Skips base Awake and only puts the holder on the Clickable layer so it can be picked.
        gameObject.layer = LayerMask.NameToLayer("Clickable");
    }

    public override void Start()
    {
    }

    public override void Update() 
    {
        base.Update();

        if (spawn != null && spawn.OwnerSpawnPoint != this)
        {
            Destroy(gameObject, 5f);
        }
    }

    public override IMovable UnregisterMovable(IMovable toUnregister, bool stayInHand = false) {
        // The stayInHand argument is ignored and false is always passed on.
        IMovable ret = base.UnregisterMovable(toUnregister, false);

        if (spawn == null && MainDestination != MovableDestination.UniqueID)
        {
        	Destroy(gameObject);
        }

        return ret;
    }

    public static HolderSpawnPoint CreateHolderSpawnPoint(IMovable movable, bool register = false, Collider takeThisCollider = null, Renderer makeColliderToThis = null, bool changeKinematic = false, bool changeKiematicValue = false) {
        var go = new GameObject();
        go.name = "Holder_" + movable.gameObject.name;
        // Sharing the movable's parent places the holder in the same hierarchy; without
        // registering, it is detached again, and the parent setter keeps its world pose.
        go.transform.parent = movable.gameObject.transform.parent;
        go.transform.position = movable.PhysicsController.MoveRigidbody.position;
        go.transform.rotation = movable.PhysicsController.MoveRigidbody.rotation;
        go.transform.localScale = Vector3.one;

        if (register)
        {
            movable.gameObject.transform.SetParent(go.transform, true);
        }
        else
        {
            go.transform.parent = null;
        }

        var p = go.AddComponent<HolderSpawnPoint>();
        p.changeMovableKinematicOnRegister = changeKinematic;
        p.changeMovableKinematicValue = changeKiematicValue;

        if (register)
        {
            p.RegisterMovable(movable, false, false);
        }

        p.movableDestinations = new System.Collections.Generic.List<MovableDestination>(){ movable.MainDestination };
        p.uniqueId = new System.Collections.Generic.List<int>() { movable.UniqueId };

        if (makeColliderToThis != null)
        {
            // A BoxCollider added beside a renderer fits itself to the mesh bounds. Its size and
            // centre are copied to a child object, the child is moved under the holder, and the
            // temporary collider is removed immediately.
            var box = makeColliderToThis.gameObject.AddComponent<BoxCollider>();
            var newGo = new GameObject();
            newGo.transform.SetParent(makeColliderToThis.transform, false);
            var boxClone = newGo.AddComponent<BoxCollider>();
            boxClone.size = box.size;
            boxClone.center = box.center;
            newGo.transform.SetParent(p.transform);

            Object.DestroyImmediate(box);
            newGo.layer = LayerMask.NameToLayer("Clickable");
            newGo.name = "HolderCollider_" + movable.gameObject.name;
        }

        if (takeThisCollider != null)
        {
            takeThisCollider.transform.SetParent(p.transform);
        }

        return p;
    }
}

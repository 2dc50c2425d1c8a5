/*
 * Tracks which movable objects are inside a trigger volume and reports each one to the drawer
 * through the subclass methods. An object can have several colliders, so a count is kept per
 * object. Two colliders entering give 1 then 2, and the drawer is told only on the first enter and
 * when exits bring the count back to 0. Disabling the component reports every tracked object as
 * removed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DrawerItemCollector : MonoBehaviour {
    [SerializeField]
    protected Drawer drawer;
    readonly Dictionary<MovablePhysics, int> items = new Dictionary<MovablePhysics, int>();

    protected abstract void AddItemToDrawer(MovablePhysics item);
    protected abstract void RemoveItemFromDrawer(MovablePhysics item);

    private void OnDisable() {
        foreach (var item in items.Keys) {
            RemoveItemFromDrawer(item);
        }
        items.Clear();
    }

    private void OnTriggerEnter(Collider other) {
        var movable = other.GetComponentInParent<MovablePhysics>();
        if (movable == null) {
            return;
        }
        if ((bool)other.GetComponent<CollisionPredictionController>()) {
            return;
        }
        ProductPart productPart = movable.GetComponent<ProductPart>();
        // Parts held by a skewer are never counted.
        if(productPart != null && productPart.OwnerSkewer != null) {
            return;
        }    
        if (!items.ContainsKey(movable)) {
            items.Add(movable, 1);
            AddItemToDrawer(movable);
        }
        else {
            items[movable]++;
        }
    }

    private void OnTriggerExit(Collider other) {
        var movable = other.GetComponentInParent<MovablePhysics>();
        if(movable == null) {
            return;
        }
        if ((bool)other.GetComponent<CollisionPredictionController>()) {
            return;
        }
        if(!items.ContainsKey(movable)) {
            return;
        }
        items[movable]--;
        if(items[movable] == 0) {
            items.Remove(movable);
            RemoveItemFromDrawer(movable);
        }
    }
}

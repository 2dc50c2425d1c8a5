/// <summary>
/// Trigger collector that reports items to the drawer's invalid list, which keeps the drawer from
/// closing.
/// </summary>
public class DrawerInvalidItemCollector : DrawerItemCollector {
    protected override void AddItemToDrawer(MovablePhysics item) {
        drawer.AddInvalidItemToDrawer(item);
    }

    protected override void RemoveItemFromDrawer(MovablePhysics item) {
        drawer.RemoveInvalidItemFromDrawer(item);
    }
}

/// <summary>
/// Trigger collector that adds items to the drawer's list of contents that move with it.
/// </summary>
public class DrawerValidItemCollector : DrawerItemCollector {
    protected override void AddItemToDrawer(MovablePhysics item) {
        drawer.AddItemToDrawer(item);
    }

    protected override void RemoveItemFromDrawer(MovablePhysics item) {
        drawer.RemoveItemFromDrawer(item);
    }
}

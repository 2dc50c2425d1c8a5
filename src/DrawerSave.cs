/*
 * Records a drawer's kinematic flag and open state, and on load restores them and reopens the
 * drawer when it was saved open.
 */
using UnityEngine;

public class DrawerSave : SwitchSave
{
    public bool IsOpen;
    public bool IsKinematic;

    public override SwitchSave Set(Switch sw)
    {
        base.Set(sw);
        Drawer drawer = (Drawer)(sw);
        // Both flags are captured only when the drawer has a Rigidbody and are applied back only
        // under the same condition, so a drawer without one keeps its default values.
        if (drawer.Rigidbody != null)
        {
            IsKinematic = drawer.Rigidbody.isKinematic;
            IsOpen = drawer.IsDrawerOpen;
        }

        return this;
    }

    protected override void AfterLoadSwitch(Switch sw)
    {
        // This is an exact type comparison: only Drawer and Baking.FigurinesDrawer are restored,
        // and other Drawer subclasses are ignored.
        if (sw.GetType() != typeof(Drawer) && sw.GetType() != typeof(Baking.FigurinesDrawer))
            return;

        Drawer drawer = (Drawer)(sw);

        if (drawer.Rigidbody != null)
        {
            drawer.Rigidbody.isKinematic = IsKinematic;

            drawer.IsDrawerOpen = IsOpen;
            if (IsOpen)
            {
                drawer.Open(true);
            }
        }
    }

}

/*
 * Closes an open drawer when a shot hits its front face, after the base hit effects.
 */
using UnityEngine;

[RequireComponent(typeof(Drawer))]
public class DrawerShootableComponent : ShootableComponent
{
    [SerializeField]
    private Drawer drawer;

    private void Start()
    {
        if (drawer == null)
        {
            drawer = GetComponent<Drawer>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);

        // Vector3.Angle returns 0 to 180, so the test below passes when the normal is under 90
        // degrees from forward. A normal opposite to forward gives 180.
        float angle = Vector3.Angle(hitPoint.normal, drawer.transform.forward);

        if (drawer.IsDrawerOpen && angle > -90.0f && angle < 90.0f)
        {
            drawer.Close();
        }
    }
}

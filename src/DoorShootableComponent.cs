/*
 * Closes an open door when a shot hits its front face, after the base hit effects.
 */
using UnityEngine;

[RequireComponent(typeof(Door))]
public class DoorShootableComponent : ShootableComponent
{
    [SerializeField]
    private Door door;

    private void Start()
    {
        if (door == null)
        {
            door = GetComponent<Door>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);

        // Vector3.Angle returns 0 to 180, so the test below passes when the hit normal is under 90
        // degrees from forward.
        float angle = Vector3.Angle(hitPoint.normal, door.transform.forward);

        if (door.IsDoorOpened && angle > -90.0f && angle < 90.0f)
        {
            door.Close();
        }
    }
}

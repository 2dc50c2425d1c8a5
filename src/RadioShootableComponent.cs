/*
 * A shot turns the radio on if it is off, and otherwise switches to another station, after the
 * base hit effects.
 */
using UnityEngine;

[RequireComponent(typeof(Radio))]
public class RadioShootableComponent : ShootableComponent
{
    [SerializeField]
    private Radio radio;

    private void Start()
    {
        if (radio == null)
        {
            radio = GetComponent<Radio>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);

        if (radio.TurnedOn)
        {
            radio.ChangeStation();
        }
        else
        {
            radio.TurnOn();
        }
    }
}

/*
 * A shot works like clicking the switch: after the base hit effects it calls ProcessClick. Start
 * fills the Switch reference if it is unset.
 */
using UnityEngine;

[RequireComponent(typeof(Switch))]
public class SwitchShootableComponent : ShootableComponent
{
    [SerializeField]
    private Switch switchObject;

    private void Start()
    {
        if(switchObject == null)
        {
            switchObject = GetComponent<Switch>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);

        switchObject.ProcessClick();
    }
}

/*
 * Makes the Explosive explode when shot, then raises the static OnShot event.
 */
using UnityEngine;

[RequireComponent(typeof(Explosive))]
public class ExplosiveShootableComponent : ShootableComponent
{
    [SerializeField]
    private Explosive explosive;

    private void Start()
    {
        if (explosive == null)
        {
            explosive = GetComponent<Explosive>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);
        explosive.Explode();
        // OnShot is static, so every subscriber hears this, for example each mutant's
        // SetFrightened.
        OnShot?.Invoke();
    }
}

/*
 * Forwards shot damage to the Mutant. From Start until OnDestroy it also subscribes the mutant's
 * SetFrightened to the shared static OnShot event, so any raise of that event frightens it.
 */
using Shelter.Mutants;
using UnityEngine;

[RequireComponent(typeof(Mutant))]
public class MutantShootableComponent : ShootableComponent, IDestructible
{
    [SerializeField]
    private Mutant mutant;

    private void Start()
    {
        if (mutant == null)
        {
            mutant = GetComponent<Mutant>();
        }

        OnShot += mutant.SetFrightened;
    }
    
    private void OnDestroy()
    {
        OnShot -= mutant.SetFrightened;
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);
        mutant.GetDamaged(damage);
    }

    public void Destruct()
    {
        // Deals damage equal to full health, for example 100 when MaxHitPoints is 100.
        mutant.GetDamaged(mutant.MaxHitPoints);
    }
}
